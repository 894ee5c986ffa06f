/*
 * Connects page script calls to the server's clause endpoint. Each method posts the page-supplied
 * parameter as JSON with authentication and reads the response's "error" field as an
 * EnumErrorCode. It then uses parentForm to run either a success function on miChatJSFunctions or
 * ShowTipMsg with a resource message. GetClause, OpenAboutPage and GotoHelp run the request on a
 * thread-pool task, while OpenClausePage runs it on the calling thread. If building, sending or
 * parsing the request throws, the exception is logged and the page gets no script call at all.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        //点击查看服务条款
        public async Task OpenClausePage(string param, IJavascriptCallback callback)
        {
            // The method body has no await, so the request and parsing run synchronously on the
            // invoking thread, and the returned task is already complete.
            try
            {
                string url = Config.ServerURL + "/users/clause";
                // Only the exact string "0" selects the child endpoint, for example giving
                // ServerURL + "/users/clause/child". Any other param, including a JSON object,
                // keeps the default URL.
                switch (param)//msg.peopletype
                {
                    case "0":
                        url = Config.ServerURL + "/users/clause/child";
                        break;
                    default:
                        url = url = Config.ServerURL + "/users/clause";
                        break;
                }

                // The same param string is also parsed as the request body, so "0" is sent as the
                // number 0. A param that is not valid JSON throws here and lands in the catch.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Parsing happens before the status check, so a non-JSON body on any status ends
                // in the catch and no script runs. A JSON array or scalar becomes null through
                // "as" and leads to the error branch.
                JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                EnumErrorCode code;
                if (result.StatusCode == System.Net.HttpStatusCode.OK && jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["error"]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // SerializeObject turns the data token into a JSON literal the script can
                        // take directly. If the "data" key is absent, the token is null and is
                        // written as "null".
                        parentForm.ExecuteJavascript("miChatJSFunctions.OnOpenClauseCallBack(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                    }
                    else
                    {
                        // The resource text is quoted into the script as a string literal.
                        parentForm.ExecuteJavascript("miChatJSFunctions.ShowTipMsg(" + JsonConvert.SerializeObject(Res.Setting.String1) + ")");
                    }
                });

            }
            catch (Exception ex)
            {
                // The log entry is the resource prefix plus the full exception text. The page is
                // not told that the call failed.
                LogHelper.Log(Res.Setting.String1527 + ex.ToString());
            }
        }

        //获取服务条款
        public async Task GetClause(string param, IJavascriptCallback callback)
        {
            // Moves the blocking HTTP call onto a thread-pool thread so the awaiting caller is not
            // held up.
            await Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/users/clause";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    // Unlike OpenClausePage, the body is parsed only after a 200 status, so other
                    // statuses go straight to the tip message without a parse attempt.
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["error"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // jData cannot be null here, because success is only assigned inside
                            // the null check above.
                            parentForm.ExecuteJavascript("miChatJSFunctions.OnGetClauseCallBack(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("miChatJSFunctions.ShowTipMsg(" + JsonConvert.SerializeObject(Res.Setting.String52) + ")");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Setting.String1568 + ex.ToString());
                }
            });
        }

        //打开关于页面
        public async Task OpenAboutPage(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    // This uses the same clause endpoint, but the response serves only as a
                    // success gate and none of its content reaches the page.
                    string url = Config.ServerURL + "/users/clause";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["error"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The success callback takes no arguments.
                            parentForm.ExecuteJavascript("miChatJSFunctions.OnOpenAboutCallBack()");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("miChatJSFunctions.ShowTipMsg(" + JsonConvert.SerializeObject(Res.Setting.String52) + ")");
                        }
                    });

                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Setting.String1606 + ex.ToString());
                }
            });
        }

        //跳转到帮助页面
        public async Task GotoHelp(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/users/clause";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // This is a direct cast, not "as", so a top-level JSON array throws
                        // InvalidCastException and goes to the catch. A JSON null still yields
                        // null, which keeps the check below necessary.
                        jData = (JObject)JsonConvert.DeserializeObject(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["error"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The whole response object is passed, including its "error" field,
                            // not just its "data" member as in the clause callbacks.
                            parentForm.ExecuteJavascript("miChatJSFunctions.OnGotoHelpCallBack(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("miChatJSFunctions.ShowTipMsg(" + JsonConvert.SerializeObject(Res.Setting.String1) + ")");
                        }
                    });

                }
                catch (Exception ex)
                {
                    // Each method logs under its own resource prefix.
                    LogHelper.Log(Res.Setting.String1645 + ex.ToString());
                }
            });
        }
    }
}
