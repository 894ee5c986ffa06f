/*
 * Exposes password operations to page script: each method parses the caller's JSON and posts it to
 * a server endpoint with authentication. It treats the call as successful only when the response
 * parses to a JSON object whose Code equals success. It then marshals to the UI thread of the
 * shared parentForm and runs either the named callback with status 200 and a JSON payload, or an
 * error script. Exceptions are logged under a per-method tag, and no script runs in that case.
 */
using CefSharp.WinForms.Internals;
using System;
using System.Net;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置 设置密码 修改密码 找回密码
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// The request object built from the caller's JSON is also what gets echoed back to the
        /// callback on success, so the server's response body is never returned here.
        /// </summary>
        public void SetPassword(string json, string callback)
        {
            try
            {
                bool success = false;
                JObject data = JsonConvert.DeserializeObject<JObject>(json);
                // Returning here skips the UI callback entirely, so page script gets neither
                // success nor error when the payload is null or has no oldPass.
                if (data == null || data["oldPass"] == null)
                {
                    return;
                }
                string url = Config.ServerURL + "/ChangePassword?oldPass=";
                var httpResult = HttpModule.HttpPost_WithAuth(url, data);
                // Success needs all three checks: HTTP 200, a body that parses to a JObject, and a
                // Code equal to success; any other outcome falls through to the error script.
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    JObject jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    bool b = jData != null;
                    if (b)
                    {
                        // The Code token is converted to an int by Check_Int and then cast, so
                        // only the numeric value is compared with the enum.
                        var code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                        bool v = code == EnumErrorCode.success;
                        if (v)
                        {
                            success = true;
                        }
                    }
                }
                // Browser scripts are run through parentForm on its UI thread, and this lambda
                // reads the success and data values captured above.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // For example, callback onDone gives the script onDone(200,{...}), where
                        // the object literal is the request data.
                        parentForm.ExecuteJavascript(callback + "(200," + data.ToString() + ");");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Language.strvalue(102950) + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("NetOrLocalSettings_SetPassword:" + e.ToString());
            }
        }

        /// <summary>
        /// This follows the same flow as SetPassword but with no required-field check, and the
        /// whole server response is returned on success.
        /// </summary>
        public void ChangePassword(string json, string callback)
        {
            try
            {
                bool success = false;
                JObject jData = null;
                string url = Config.ServerURL + Language.strvalue(148662);
                var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    bool b = jData != null;
                    if (b)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                        bool v = code == EnumErrorCode.success;
                        if (v)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // jData is non-null here because success is only set after the null check.
                        parentForm.ExecuteJavascript(callback + "(200," + JsonConvert.SerializeObject(jData, Formatting.None) + ");");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Language.strvalue(102950) + Setting.String1 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("ChangePassword:" + e.ToString());
            }
        }
        /// <summary>
        /// This follows the same flow, but only one property of the response, selected by a
        /// localized key, is handed to the callback.
        /// </summary>
        public void FindPassword(string json, string callback)
        {
            try
            {
                bool success = false;
                JObject jData = null;
                string url = Config.ServerURL + Language.strvalue(148528);
                var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    bool b = jData != null;
                    if (b)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                        bool v = code == EnumErrorCode.success;
                        if (v)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // If that property is absent, the indexer yields null and SerializeObject
                        // writes null, so the callback still receives 200.
                        parentForm.ExecuteJavascript(callback + "(200," + JsonConvert.SerializeObject(jData[Language.strvalue(11286)], Formatting.None) + ");");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Language.strvalue(102950) + Setting.String1 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                // A parse failure of the input or the response also lands here, and the callback
                // is never invoked.
                LogHelper.Log("NetOrLocalSettings_LostPass:" + e.ToString());
            }
        }

    }
}
