/*
 * Two methods callable from page script save a settings payload on the server and report the
 * outcome back to the page. Each parses the JSON string param, posts it with authentication, and
 * reads an integer "code" from the response body only when the HTTP status is OK. On success the
 * serialized "data" element goes to the script callback; otherwise a script built from resource
 * strings runs in the page.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace LandaTix.Code.JSObjects.Settings {

    public partial class JSSettings {
        public void Save(string param, CefSharp.IJavascriptCallback callback) {
            try {
                string url = Config.ServerURL + "api/settings/save/password";
                bool analysis_success = true;

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // Starting at error means a non-OK status or a body that is not a JSON object both
                // lead to the failure branch.
                var code = Enums.EnumErrorCode.error;
                JObject jData = null;
                analysis_success = result.StatusCode == System.Net.HttpStatusCode.OK;
                if (analysis_success) {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null) {
                        // Check_Int turns the "code" token into an int, which is then cast to the
                        // enum and compared against success.
                        code = (Enums.EnumErrorCode)Code.Common.CheckData.Check_Int(jData["code"]);
                    }
                }

                // The callback and the page script are both run through parentForm on its UI
                // thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == Enums.EnumErrorCode.success) {
                        callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(jData["data"], Formatting.None) });
                    } else {
                        parentForm.ExecuteJavascript(Res.Setting.String1 + Res.Setting.String1 + Res.Setting.String2);
                    }
                });
            } catch (System.Exception ex) {
                // Errors from parsing param or from the post are logged here, so neither the
                // callback nor the failure script runs for them.
                LogHelper.Log(Res.Setting.String3 + ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as Save, but it posts to the sound endpoint and uses a different resource
        /// string for the failure script.
        /// </summary>
        public void Save_Sound(string param, CefSharp.IJavascriptCallback callback) {
            try {
                string url = Config.ServerURL + "api/settings/save/sound";
                bool analysis_success = true;

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                var code = Enums.EnumErrorCode.error;
                JObject jData = null;
                analysis_success = result.StatusCode == System.Net.HttpStatusCode.OK;
                if (analysis_success) {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null) {
                        code = (Enums.EnumErrorCode)Code.Common.CheckData.Check_Int(jData["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == Enums.EnumErrorCode.success) {
                        callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(jData["data"], Formatting.None) });
                    } else {
                        parentForm.ExecuteJavascript(Res.Setting.String15 + Res.Setting.String15 + Res.Setting.String2);
                    }
                });
            } catch (System.Exception ex) {
                LogHelper.Log(Res.Setting.String3 + ex.ToString());
            }
        }
    }
}
