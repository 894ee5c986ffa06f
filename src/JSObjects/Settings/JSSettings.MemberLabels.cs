/*
 * Relays JSON from page script to server endpoints and reports the outcome back into the browser
 * page. Each method posts the caller's JSON with authentication and parses the reply. A call
 * counts as successful only when the HTTP status is OK and the reply's code maps to success. It
 * then switches to the UI thread to run script: the first two methods build a call to a named
 * JavaScript function, and the third answers through a CefSharp callback object. Exceptions are
 * logged, not rethrown, so the page receives no reply in that case.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 删除所有的标签
        /// </summary>
        public void DelAllMemberLabel(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/asset/Member_And_Live.axd?type=DelAllMemberLabel";

                bool success = false;
                JObject jData = null;

                // The json text is parsed before posting, so malformed input throws here and ends
                // in the log rather than the error popup.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // "as JObject" yields null when the body is a JSON array or a bare value,
                    // which leaves success false.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    
                    bool flag = jData != null;

                    if(flag)
                    {
                        // Check_Int turns the reply's code token into an int, and the enum cast
                        // maps it; any value other than success keeps the failure path.
                        Enums.EnumErrorCode code = (Enums.EnumErrorCode)CheckData.Check_Int(jData["code"]);

                        bool flag2 = code == Enums.EnumErrorCode.success;

                        if (flag2)
                        {
                            success = true;
                        }
                    }
                }

                // The lambda captures success and jData, which are both fixed before it is queued,
                // so the UI thread sees the final values.
                parentForm.InvokeOnUiThreadIfRequired(() => {

                    if (success)
                    {
                        // Builds a script call such as onDone({"n":3},'…') from the callback name
                        // "onDone" and data {"n":3}, passing the server data and a success text.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ",'" + Res.Setting.Operation_Success + "')");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MsgBox('" + Res.Setting.String1 + "','" + Res.Setting.Error + "')");
                    }

                });

            }
            catch (Exception ex)
            {
                LandaTix.Code.Common.LogHelper.Log(Res.Setting.Error + "：" + ex.ToString());
            }
        }

        /// <summary>
        /// 清除未在名单内的标签
        /// </summary>
        public void CleanLabelMemberName(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/asset/Member_And_Live.axd?type=CleanLabelMemberName";

                bool success = false;
                JObject jData = null;

                // Same flow as the delete method, only the endpoint type and the failure message
                // differ.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    bool flag = jData != null;

                    if (flag)
                    {
                        Enums.EnumErrorCode code = (Enums.EnumErrorCode)CheckData.Check_Int(jData["code"]);

                        bool flag2 = code == Enums.EnumErrorCode.success;

                        if (flag2)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() => {

                    if (success)
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ",'" + Res.Setting.Operation_Success + "')");
                    }
                    else
                    {
                        // Uses its own failure text, so the user can tell which label operation
                        // failed.
                        parentForm.ExecuteJavascript("MsgBox('" + Res.Setting.String52 + "','" + Res.Setting.Error + "')");
                    }

                });

            }
            catch (Exception ex)
            {
                LandaTix.Code.Common.LogHelper.Log(Res.Setting.Error + "：" + ex.ToString());
            }
        }

        #region APi接口

        /// <summary>
        /// Unlike the two methods above, the answer goes through a CefSharp callback object instead
        /// of a script string naming a function.
        /// </summary>
        public void SettingsAPI(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/asset/Supplier.axd?type=SettingsAPI";

                // Starting at error means a non-OK status or a body that is not a JSON object
                // falls into the failure branch.
                Enums.EnumErrorCode code = Enums.EnumErrorCode.error;

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                JObject jData = null;

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    bool flag = jData != null;

                    if (flag)
                    {
                        code = (Enums.EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() => {

                    // The element is hidden once the post returns; only a success code gets the
                    // done popup and the server's data through the callback.
                    if (code == Enums.EnumErrorCode.success)
                    {
                        // Both branches fade out the same element first, so it is hidden whatever
                        // the outcome.
                        parentForm.ExecuteJavascript("$('#altetra').fadeOut();popup('" + Res.OperationResult.Msg72 + "')");
                        // The data is passed as a serialized JSON string, so the page receives
                        // text that it must parse itself.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("$('#altetra').fadeOut();popup('" + Res.Setting.String1 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Unlike the label methods, the log entry is prefixed with the failure message
                // rather than the generic error text.
                LandaTix.Code.Common.LogHelper.Log(Res.Setting.String1 + "：" + ex.ToString());
            }
        }

        #endregion
    }
}
