/*
 * Three bridge methods called from page script: each posts the caller's JSON parameter to a server
 * endpoint with authentication, then reports the outcome back into the browser. Every method runs
 * the same steps. It does the HTTP work and parsing on a thread-pool task, reduces the reply to an
 * EnumErrorCode, and then switches to parentForm's UI thread to act on that code. On failure each
 * method runs the same fixed error script; on success the first two fire the supplied callback and
 * the third runs a script built from the reply. Exceptions raised before the UI switch are only
 * logged, so page script receives nothing in that case.
 */
using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 请求新消息
        /// </summary>
        public void DoCheckNewRecord_WithAuth(IJavascriptCallback jscb, string param)
        {
            // Returns at once; the request runs on the thread pool so the calling thread is not
            // blocked while waiting on the server.
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/MrMessage/DoCheckNewMsg_WithAuth";
                    // The param string is parsed into a JSON object before posting; if it is
                    // malformed, the parse throws, the catch below logs it, and neither the
                    // callback nor the error script runs.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Only 200 counts as a reply worth parsing; any other status, including other
                    // 2xx codes, is treated as an error.
                    bool bErr = result.StatusCode != HttpStatusCode.OK;
                    EnumErrorCode code;
                    if (!bErr)
                    {
                        // A body that is a JSON array or a bare value is not a JObject, so the
                        // cast yields null and the request is treated as an error.
                        JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            // The field read through CheckData.Check_Int is cast to the enum; only
                            // the success value leads to the callback.
                            code = (EnumErrorCode)CheckData.Check_Int(json[Res.Setting.M0006]);
                        }
                        else
                        {
                            code = EnumErrorCode.error;
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                    // code is fixed before this point, so the UI delegate only reads it.
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        bool bRes = code == EnumErrorCode.success;
                        if (!bRes)
                        {
                            // The callback is not invoked on failure; the page is told through
                            // this script instead.
                            parentForm.ExecuteJavascript(Res.Setting.F0409 + Res.Setting.String52 + Res.Setting.F0150);
                        }
                        else
                        {
                            jscb.ExecuteAsync();
                        }
                        return;
                    });
                }
                catch (Exception exp)
                {
                    // Logs request and parse failures with a prefix that differs in each method.
                    LogHelper.Log(Res.Setting.F0410 + exp.ToString());
                }
            });
        }

        /// <summary>
        /// Sends a friend invitation and, like DoCheckNewRecord_WithAuth, fires jscb only when the
        /// reply's code equals success.
        /// </summary>
        public void DoInviteFriend_WithAuth(IJavascriptCallback jscb, string param)
        {
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/MrFriend/DoInviteFriend_WithAuth";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    bool bErr = result.StatusCode != HttpStatusCode.OK;
                    EnumErrorCode code;
                    if (!bErr)
                    {
                        JObject json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(json[Res.Setting.M0006]);
                        }
                        else
                        {
                            code = EnumErrorCode.error;
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        bool bRes = code == EnumErrorCode.success;
                        if (!bRes)
                        {
                            parentForm.ExecuteJavascript(Res.Setting.F0409 + Res.Setting.String52 + Res.Setting.F0150);
                        }
                        else
                        {
                            jscb.ExecuteAsync();
                        }
                        return;
                    });
                }
                catch (Exception exp)
                {
                    LogHelper.Log(Res.Setting.F0411 + exp.ToString());
                }
            });
        }

        /// <summary>
        /// 申请添加好友
        /// </summary>
        public void DoApplyAddFriend_WithAuth(IJavascriptCallback jscb, string param)
        {
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/MrFriend/DoApplyAddFriend_WithAuth";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    bool bErr = result.StatusCode != HttpStatusCode.OK;
                    EnumErrorCode code;
                    // Declared outside the branch so the UI delegate below can read the parsed
                    // reply on success.
                    JObject json = null;
                    if (!bErr)
                    {
                        json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(json[Res.Setting.M0006]);
                        }
                        else
                        {
                            code = EnumErrorCode.error;
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        bool bRes = code == EnumErrorCode.success;
                        if (!bRes)
                        {
                            parentForm.ExecuteJavascript(Res.Setting.F0409 + Res.Setting.String52 + Res.Setting.F0150);
                        }
                        else
                        {
                            // Unlike the other two methods, jscb is not called; the reply's
                            // "DATA_KEY" token is serialized without indentation, placed between
                            // two fixed strings and run as script.
                            parentForm.ExecuteJavascript("JS_APPLY_ADD_FRIEND_PREFIX" + JsonConvert.SerializeObject(json["DATA_KEY"], Formatting.None) + "JS_APPLY_ADD_FRIEND_SUFFIX");
                        }
                        return;
                    });
                }
                catch (Exception exp)
                {
                    LogHelper.Log(Res.Setting.F0412 + exp.ToString());
                }
            });
        }
    }
}
