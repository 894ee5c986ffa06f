/*
 * Two script-callable settings methods post to the configured server, then report back to the page
 * on the UI thread. GetLastAppVersion shows a wait message, posts the page's string as it is, and
 * on a success code passes the result to the page's bsGoBack function. CheckConnectStatus parses
 * its parameter as JSON before posting and returns the result through the supplied callback. Both
 * show an alert for a non-OK status or an error code, and only log exceptions.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Controls;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Config = LandaTix.Code.Config;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取在线更新版本信息
        /// </summary>
        public void GetLastAppVersion(string param)
        {
            try
            {
                // The wait message is shown before the HTTP post, which blocks this thread until
                // the server answers.
                parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(ResString.Setting_ShowWaitting));
                var url = Config.ServerURL + "/GetLastAppVersion";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, param);
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    // A body that is not a JSON object (an array, for example) leaves jData null,
                    // so it is treated as an error.
                    var code = jData != null ? (EnumErrorCode)CheckData.Check_Int(jData[ResString.JsonBack_Code]) : EnumErrorCode.error;
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The compact result JSON is wrapped by JsonConvert.ToString as an
                            // escaped single-quoted JS string, so bsGoBack receives text such as
                            // '{"v":1}' rather than an object.
                            parentForm.ExecuteJavascript("bsGoBack(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData[ResString.JsonBack_Result], Newtonsoft.Json.Formatting.None), '\'') + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');");
                        }
                    });
                }
                else
                {
                    parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');"));
                }
            }
            catch (Exception ex)
            {
                // The page gets no alert or call here.
                LogHelper.Log("JSSettings GetLastAppVersion error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 检测服务器连通性
        /// </summary>
        public void CheckConnectStatus(string param, IJavascriptCallback callback)
        {
            try
            {
                var url = Config.ServerURL + "/CheckConnectStatus";
                // The parameter is parsed into an object first, so invalid JSON throws and goes to
                // the catch.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starting as error sends a non-OK status or a non-object body to the alert
                // branch.
                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResString.JsonBack_Code]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        // The callback receives the result as a compact JSON string.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ResString.JsonBack_Result], Newtonsoft.Json.Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                // The callback is not invoked on this path.
                LogHelper.Log("JSSettings CheckConnectStatus error:" + ex.ToString());
            }
        }
    }
}
