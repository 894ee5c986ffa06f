/*
 * Two browser-callable methods on the settings object each post a JSON request to a server
 * endpoint on a background task and read an error code from the JSON reply. They then switch to
 * the UI thread to update the page. CheckVersion either reveals the update button or shows a tip.
 * BeginUpdate either runs the page's callback or shows a tip chosen by the error code. Both only
 * log exceptions, so the page gets no reply when the request or parsing fails.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置界面的JS对象
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="param"></param>
        public void CheckVersion(string param)
        {
            // The HTTP round trip runs on a pool thread, so the method returns to the browser
            // before the result is known.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + ServerAPI.commApi_CheckVersion;
                    // The param string must parse as a JSON object. Otherwise JObject.Parse
                    // throws, and the catch below only logs the error.
                    HttpResult hdata = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    bool httpok = hdata.StatusCode == HttpStatusCode.OK;
                    // The code starts as error, so a non-OK status leads to the tip branch.
                    LandaTix.Code.Enums.EnumErrorCode code = LandaTix.Code.Enums.EnumErrorCode.error;
                    if (httpok)
                    {
                        JObject data = JObject.Parse(hdata.Html);
                        if (data != null)
                        {
                            // The numeric error-code field of the reply is cast to the enum. Only
                            // the success value reveals the update button.
                            code = (LandaTix.Code.Enums.EnumErrorCode)CheckData.Check_Int(data[Res.Json.ks_ErrorCode]);
                        }
                    }
                    // ExecuteJavascript is called through the UI thread, which the result must
                    // reach before the page is touched.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == LandaTix.Code.Enums.EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("ShowUpdateButton()");
                        }
                        else
                        {
                            // The tip text is placed inside single quotes in the script.
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String38 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the application-version error prefix. No tip is
                    // shown.
                    LogHelper.Log(Res.Log.get_app_version_error + ex.ToString());
                }
            });
        }


        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void BeginUpdate(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + ServerAPI.commApi_BeginUpdate;
                    HttpResult hdata = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    bool httpok = hdata.StatusCode == HttpStatusCode.OK;
                    // As in CheckVersion, a non-OK status keeps this default and ends in the final
                    // else.
                    LandaTix.Code.Enums.EnumErrorCode code = LandaTix.Code.Enums.EnumErrorCode.error;
                    if (httpok)
                    {
                        JObject data = JObject.Parse(hdata.Html);
                        if (data != null)
                        {
                            code = (LandaTix.Code.Enums.EnumErrorCode)CheckData.Check_Int(data[Res.Json.ks_ErrorCode]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == LandaTix.Code.Enums.EnumErrorCode.success)
                        {
                            // The page-supplied callback runs with no arguments, and only on
                            // success.
                            callback.ExecuteAsync();
                        }
                        else if (code == LandaTix.Code.Enums.EnumErrorCode.applet_not_suppost)
                        {
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String60 + "')");
                        }
                        else if (code == LandaTix.Code.Enums.EnumErrorCode.applet_temp_not_found)
                        {
                            // The not-found and temp-error codes both show the String62 tip.
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String62 + "')");
                        }
                        else if (code == LandaTix.Code.Enums.EnumErrorCode.applet_access_token_error)
                        {
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String52 + "')");
                        }
                        else if (code == LandaTix.Code.Enums.EnumErrorCode.applet_temp_error)
                        {
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String62 + "')");
                        }
                        else
                        {
                            // Any other code, including the default error, shows String70.
                            parentForm.ExecuteJavascript("show_tip('" + Res.Setting.String70 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // This uses the same log prefix as CheckVersion, so the two failures are not
                    // told apart in the log.
                    LogHelper.Log(Res.Log.get_app_version_error + ex.ToString());
                }
            });
        }
    }
}
