/*
 * Posts a settings change from page script to the server's user setting endpoint on a background
 * task, then answers the page on the UI thread. The server's "message" value goes to the named
 * script callback only for an OK reply carrying the success code; any other reply shows a
 * localized message. Exceptions are only logged, so the page then gets no answer.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void PostSetting(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    string url = Config.ServerURL + "api/user/setting";
                    // The json text is parsed into an object before posting, so malformed input
                    // throws here and is only logged.
                    HttpResult jsonResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    if (jsonResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A body that is not a JSON object gives null through "as" and counts as
                        // failure.
                        jData = JsonConvert.DeserializeObject(jsonResult.Html) as JObject;
                        if ((object)jData != null)
                        {
                            var code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // ExecuteJavascript is marshalled to the UI thread because this code runs on a
                    // pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            var res = jData["message"];
                            // For callback "done" and message "ok" this runs done("ok");.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(res, Formatting.None) + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showMessage('" + Res.Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Api_setting:" + ex.ToString());
                }
            });
        }
    }
}
