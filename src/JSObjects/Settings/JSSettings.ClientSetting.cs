/*
 * Two methods called from page script send a JSON parameter string to the server's client-setting
 * load and update endpoints by authenticated POST, then report the outcome back to the page. Each
 * parses the reply as a JSON object and reads its "code" field, then switches to the UI thread:
 * any non-success code shows a layer.msg error popup, otherwise the "data" part goes to the page.
 * Exceptions are logged and not rethrown.
 */
using CefSharp;
using System;
using System.Net;
using System.Web;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取个人设置
        /// </summary>
        public void GetSettings(string param, IJavascriptCallback jscb)
        {
            try
            {
                string url = Config.ServerURL + ("/services/ClientSetting/Load");
                JObject jData = null;
                // Starting at error means a non-OK status, or a body that is not a JSON object,
                // ends in the error popup.
                EnumErrorCode code = EnumErrorCode.error;
                // param is parsed into a JSON token before posting, so malformed input throws here
                // and only reaches the log.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                }
                // The popup and callback must run on the UI thread; the delegate runs inline if
                // already there.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code != EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("layer.msg('" + Res.Setting.String1 + "!', { icon: 5 });");
                        return;
                    }
                    // The callback receives "data" as a serialized JSON string, not as an object.
                    jscb.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings_GetSettings_error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 更新个人设置
        /// </summary>
        public void UpdateSettings(string param)
        {
            try
            {
                string url = Config.ServerURL + ("/services/ClientSetting/Update");
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                // Same flow as GetSettings, but success calls a page function instead of a
                // callback.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code != EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("layer.msg('" + Res.Setting.String52 + "!', { icon: 5 });");
                        return;
                    }
                    // The serialized data is spliced straight into the script as the literal
                    // argument to updateSettingsDone.
                    parentForm.ExecuteJavascript("updateSettingsDone(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings_GetAssured_error:" + ex.ToString());
            }
        }
    }
}
