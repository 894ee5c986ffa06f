/*
 * Two methods post to the server over an authenticated HTTP call and report back by running a
 * named JavaScript callback on the parent form. Each call decides success from the HTTP status and
 * the reply's ErrorCode, then builds a script call that carries either the reply's Data or a
 * resource error message. The work is wrapped in InvokeOnUiThreadIfRequired, and the script is run
 * through a second, nested wrap that reads the success flag and parsed reply captured from the
 * outer block. IsScriptFunctionName is a helper that UpdateMyQRCode uses to check the callback
 * name before putting it into script text.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 内部方法，到服务器更新自己的收款码
        /// </summary>
        public void UpdateMyQRCode(string callback)
        {
            // When called from another thread, the whole body, including the HTTP post, is
            // marshalled onto the form's UI thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/UpdatePayQRCode";

                    // Passes null as the request data, so only the endpoint and the authenticated
                    // call carry the request.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, null);
                    bool success = false;
                    JObject jData = null;
                    // Success needs three things: HTTP 200, a body that parses to a JSON object (a
                    // JSON array or value becomes null through the as-cast), and an ErrorCode
                    // equal to success. Any other reply leaves success false.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode nErrorCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            if (nErrorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The callback is concatenated straight into script text, so it only
                            // runs when it is a dotted identifier name. Otherwise the attempt is
                            // logged and no script runs.
                            if (IsScriptFunctionName(callback))
                            {
                                // For example, the callback "app.onQr" produces
                                // app.onQr({'success':true, 'data':{...}}), with Data serialized
                                // compactly on one line.
                                parentForm.ExecuteJavascript(callback + "({'success':true, 'data':" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + "})");
                            }
                            else
                            {
                                LogHelper.Log("[UpdateMyQRCode][error] invalid callback name");
                            }
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "({'success':false, 'errmsg':'" + Res.Setting.String1 + "'})");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Network or parse failures caught here are only logged, and the page's
                    // callback is not called.
                    LogHelper.Log("[UpdateMyQRCode][error] " + ex.ToString());
                }
            });
        }


        /// <summary>
        /// 内部方法：向服务器查询记录
        /// </summary>
        public void GetOutInRecord(string json)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    // The argument is a JSON object with callback, page and size fields. If it
                    // parses to null, the method returns without any callback.
                    JObject obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (obj == null)
                    {
                        return;
                    }
                    string callback = CheckData.Check_String(obj["callback"]);
                    int page = CheckData.Check_Int(obj["page"]);
                    int size = CheckData.Check_Int(obj["size"]);

                    string url = Config.ServerURL + "/MineAccountList";
                    // The same paging values and the callback name are sent to the server as the
                    // post body.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, (new
                    {
                        page = page,
                        size = size,
                        callback = callback
                    }));
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode nErrorCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            if (nErrorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Page and size are written back into Data so the callback receives
                            // them with the rows. For example, page 2 and size 20 add "page":2 and
                            // "size":20.
                            jData["Data"]["page"] = page;
                            jData["Data"]["size"] = size;
                            parentForm.ExecuteJavascript(callback + "({'success':true, 'data':" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + "})");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "({'success':false, 'errmsg':'" + Res.Setting.String1 + "'})");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[GetOutInRecord][error]" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 检查是否为脚本函数名（标识符，可用点号分隔）
        /// </summary>
        private static bool IsScriptFunctionName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // Each dot-separated part must be non-empty, must not start with a digit, and may hold
            // only letters, digits, '_' or '$'. For example, "app.cb" passes, while "a..b", "1x"
            // and "f()" fail. char.IsLetterOrDigit also accepts non-ASCII Unicode letters.
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0 || char.IsDigit(part[0]))
                {
                    return false;
                }
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
