/*
 * Sends settings changes from page script to the server and reports each outcome back to the page.
 * Each of the three methods posts the JSON it receives to a different authenticated endpoint and
 * counts the call as successful only on HTTP 200 with an ErroCode of success. It then switches to
 * the form's UI thread and either calls the named script callback with the response's Data field
 * or shows an alert. Exceptions that reach a method's handler are logged, and the page is then not
 * notified.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Code.Common;
using LandaTix.Code.ViewModels;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// The json string is parsed and posted as-is. The callback names a page function that
        /// receives the response's Data, so a callback of onSaved with Data {"a":1} runs the script
        /// onSaved({"a":1}).
        /// </summary>
        public void UpdateMessageNoDisturb(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/Profile/SetNotDisturb";

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                // isSuccess stays false unless all three checks pass: a 200 status, a body that
                // parses to a JSON object, and an ErroCode equal to success. A non-200 status or a
                // body that is an array or null leads to the alert.
                bool isSuccess = false;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (jData != null)
                    {
                        // The response field is spelled ErroCode, and its integer value is cast
                        // straight to EnumErrorCode.
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["ErroCode"]);

                        if (code == EnumErrorCode.success)
                        {
                            isSuccess = true;
                        }
                    }
                }

                // The HTTP request runs on the calling thread, and only the script call is
                // marshaled to the form's UI thread. The lambda reads jData only in the success
                // branch, where it is known to be non-null.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (isSuccess)
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Formatting.None) + ")");
                    }
                    else
                    {
                        // The alert text comes from the Res.Setting.String52 resource, and all
                        // three methods use it on failure.
                        parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures caught here are logged with the method name as a prefix and are not
                // rethrown. In that case the page gets neither its callback nor the alert.
                LogHelper.Log("UpdateMessageNoDisturb:" + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same request, check and dispatch steps as UpdateMessageNoDisturb, posting to
        /// /Profile/SetPasswordPolicy.
        /// </summary>
        public void UpdatePasswordPolicy(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/Profile/SetPasswordPolicy";

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool isSuccess = false;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["ErroCode"]);

                        if (code == EnumErrorCode.success)
                        {
                            isSuccess = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (isSuccess)
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Formatting.None) + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdatePasswordPolicy:" + ex.ToString());
            }
        }
        /// <summary>
        /// Follows the same steps, posting to Config.ServerURL with HttpAPIEnum.ModifyGroupChatInfo
        /// appended.
        /// </summary>
        public void ModifyGroupInfo(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + HttpAPIEnum.ModifyGroupChatInfo;

                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool isSuccess = false;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["ErroCode"]);

                        if (code == EnumErrorCode.success)
                        {
                            isSuccess = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (isSuccess)
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Formatting.None) + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("ModifyGroupInfo：" + ex.ToString());
            }
        }
    }
}
