/*
 * Handles QR-code login requests from the page: the JSON payload is posted with authentication to
 * a server endpoint, and the response's status field is read into an EnumErrorCode. Control then
 * moves to the form's UI thread, where a failed code shows a warning through JavaScript. QRLogin
 * passes a successful response on to ShowQRLoginResult. QRLoginWithCallback sends the integer code
 * back through the page's callback instead.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Helpers;
using LandaTix.Code;
using LandaTix.Forms;
using LandaTix.Res;
using LandaTix.Manager;
namespace LandaTix.Code.JSObjects.Main {
    /// <summary>
    /// JS调用C#对象
    /// </summary>
    public partial class JSMain {
        /// <summary>
        /// 二维码登录
        /// </summary>
        /// <param name="json"></param>
        private void QRLogin(String json) {
            // Any exception from parsing, the HTTP call or UI dispatch is only logged, so the page
            // gets no reply.
            try {
                JObject data = JsonConvert.DeserializeObject<JObject>(json);
                // JSON text such as null yields a null object, and the method returns with no
                // feedback to the page.
                if (data == null) {
                    return;
                }
                String url = Config.ServerURL + Defines.arrLanguage[34];
                //登录
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, data);
                //获取数据
                JObject result = null;
                // Stays error unless the status is 200, the body parses as an object and its
                // status field converts, so any of these failures leads to the warning.
                EnumErrorCode code = EnumErrorCode.error;
                if (httpResult.StatusCode == HttpStatusCode.OK) {
                    result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (result != null) {
                        code = (EnumErrorCode)CheckData.Check_Int(result[Defines.arrLanguage[206]]);
                    }
                }
                // The HTTP request runs on the calling thread, but ExecuteJavascript is called on
                // the form's UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() => {
                    if (code != EnumErrorCode.success) {
                        parentForm.ExecuteJavascript("warning_function_callback(" + LandaTix.Res.Public.String33 + ")");
                    }
                    else {
                        // Receives the parsed response so the page can be shown the server's data.
                        ShowQRLoginResult(code, result);
                    }
                });
            }
            catch (Exception ex) {
                LogHelper.Log(Defines.arrLanguage[19020] + ex.ToString());
            }
        }

        /// <summary>
        /// 二维码登录，结果通过回调返回
        /// </summary>
        /// <param name="json"></param>
        /// <param name="javascriptCallback"></param>
        /// <param name="sender"></param>
        private void QRLoginWithCallback(String json, IJavascriptCallback javascriptCallback, String sender) {
            try {
                JObject data = JsonConvert.DeserializeObject<JObject>(json);
                if (data == null) {
                    // Returning here skips javascriptCallback, so the page's callback never fires.
                    return;
                }
                String url = Config.ServerURL + Defines.arrLanguage[34];
                //登录
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, data);
                //获取数据
                JObject result = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (httpResult.StatusCode == HttpStatusCode.OK) {
                    result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (result != null) {
                        code = (EnumErrorCode)CheckData.Check_Int(result[Defines.arrLanguage[206]]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() => {
                    if (code != EnumErrorCode.success) {
                        parentForm.ExecuteJavascript("warning_function_callback(" + LandaTix.Res.Public.String33 + ")");
                    }
                    // Runs on success and failure alike, after any warning, passing sender back
                    // with the numeric code.
                    javascriptCallback.ExecuteAsync(sender, (int)code);
                });
            }
            catch (Exception ex) {
                LogHelper.Log("QRLoginWithCallback: " + ex.ToString());
            }
        }

        /// <summary>
        /// 显示二维码登录结果
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        private void ShowQRLoginResult(EnumErrorCode code, JObject data) {
            if (code == EnumErrorCode.success) {
                //登录至主页
                parentForm.ExecuteJavascript("loginmain(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(data, Formatting.None)) + ")");
            }
            else {
                // A non-success code shows a different resource message than the one used in the
                // callers.
                parentForm.ExecuteJavascript("warning_function_callback(" + LandaTix.Res.Public.String48 + ")");
            }
        }
    }
}
