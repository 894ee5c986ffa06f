/*
 * Two JavaScript-callable methods send a JSON payload from the page to an authenticated server
 * endpoint and report the outcome back to the page. Each runs off the calling thread: it posts the
 * payload, parses a 200 OK body as a JSON object, and reads a result code from it. It then moves
 * to the parent form's UI thread and either calls the supplied callback with the server's message
 * or runs the page-level ExecuteCallback function with fixed resource text. Any exception is
 * logged and nothing is returned to the page.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// js调用c#函数所在类
    /// 添加修改不常用资料
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 添加或修改不常用资料
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void SetUncommonInfo(string param, IJavascriptCallback jscb)
        {
            // The request runs as a task so the JavaScript binding call returns at once instead of
            // waiting on the HTTP round trip.
            System.Threading.Tasks.Task.Factory.StartNew((object obj) =>
            {
                try
                {
                    string url = Config.ServerURL + "/ProductSystem/UncommonInfo/addEditUncommonInfo.ashx";

                    // The param text is parsed as JSON before posting; malformed text throws here
                    // and is only logged, so neither JavaScript callback runs.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    JObject jData = null;

                    // Any status other than 200 leaves jData null, which keeps the code at error
                    // below.
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {

                        // The "as JObject" cast yields null if the body is a JSON array or a
                        // scalar, which takes the same error path.
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                    }
                    else
                    {
                        jData = null;
                    }

                    // Starting from error means a missing or unparsable response can never count
                    // as success.
                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        // The result code is read from Res.Login.message, while the text sent back
                        // on success comes from Res.Json.message.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Login.message]);
                    }

                    // The callback and the script are both run on the parent form's UI thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        //执行JS中回调函数
                        if (code == EnumErrorCode.success)
                        {
                            jscb.ExecuteAsync(jData[Res.Json.message].ToString());
                        }
                        else
                        {
                            // On failure the supplied jscb is not called; the page is told through
                            // the global ExecuteCallback function instead.
                            this.parentForm.ExecuteJavascript("ExecuteCallback(\"" + Res.Setting.String1 + "\");");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("JSSettings.SetUncommonInfo: " + e.ToString());
                }
            }, DateTime.Now);
        }

        /// <summary>
        /// 保存账号列表操作顺序，后添加的在前
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void SaveAccountAction(string param, IJavascriptCallback jscb)
        {
            // The same request-and-callback sequence as SetUncommonInfo, differing only in the
            // endpoint and the log prefix.
            System.Threading.Tasks.Task.Factory.StartNew((object obj) =>
            {
                try
                {
                    string url = Config.ServerURL + "/ProductSystem/AccountInfo/saveAccountAction.ashx";

                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    JObject jData = null;

                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {

                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                    }
                    else
                    {
                        jData = null;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Login.message]);
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        //执行JS中回调函数
                        if (code == EnumErrorCode.success)
                        {
                            jscb.ExecuteAsync(jData[Res.Json.message].ToString());
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("ExecuteCallback(\"" + Res.Setting.String1 + "\");");
                        }
                    });
                }
                catch (Exception e)
                {
                    // The method name in the prefix tells the two otherwise identical log messages
                    // apart.
                    LogHelper.Log("JSSettings.SaveAccountAction: " + e.ToString());
                }
            }, DateTime.Now);
        }
    }
}
