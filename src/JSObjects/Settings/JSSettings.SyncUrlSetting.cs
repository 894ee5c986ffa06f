/*
 * Two handlers called from JavaScript post settings JSON from the page to the server and return
 * the result to the page. Each one posts with auth to an endpoint under Config.ServerURL and reads
 * an integer Code from the response. Then, on the UI thread, it either passes the serialized Value
 * to the JavaScript callback or shows a tip. Sync validates ID and maxTime first, and
 * SaveURLSetting first tests the Url. Exceptions are logged and not rethrown.
 */
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using System.Net;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void Sync(string param, IJavascriptCallback callback)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(param);
                // A null result ends the call before any request is sent.
                if (jData == null)
                {
                    return;
                }

                long ID = CheckData.Check_Long(jData["ID"]);
                int count = CheckData.Check_Int(jData["count"]);
                // A positive count needs a nonzero ID and a maxTime other than DateTime.MinValue.
                // For example, count 3 with ID 0 returns early. A count of 0 or less is sent
                // without maxTime.
                if (count > 0)
                {
                    DateTime dt = CheckData.Check_DateTime(jData["maxTime"]);
                    if (ID == 0L || dt == DateTime.MinValue)
                    {
                        return;
                    }
                }
                else
                {
                    jData.Remove("maxTime");
                }

                string url = (string)Config.ServerURL + "UserSetting";
                var result = HttpModule.HttpPost_WithAuth(url, jData);
                // Starting at error sends a non-OK status or an unusable body to the tip branch.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jResult = null;
                bool isSuccessed = result.StatusCode == HttpStatusCode.OK;
                if (isSuccessed)
                {
                    // The "as" cast gives null when the body is a JSON array or scalar, so code
                    // stays at error.
                    jResult = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jResult != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jResult["Code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // jResult is non-null here, because code becomes success only after a body
                        // was parsed.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jResult["Value"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("showTip('" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("Sync failed: " + ex.ToString());
            }
        }

        public void SaveURLSetting(string param, IJavascriptCallback callback)
        {
            try
            {
                JObject jData = JObject.Parse(param);
                string serverUrl = CheckData.Check_String(jData["Url"]);
                // An empty Url, or one that fails TestPageURL, shows the tip and sends nothing.
                if (string.IsNullOrEmpty(serverUrl) || !RequestCommon.TestPageURL(serverUrl, null))
                {
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        parentForm.ExecuteJavascript("showTip('" + Setting.String52 + "');");
                    });
                    return;
                }

                string url = (string)Config.ServerURL + "UserServerSetting";
                // The whole payload is sent, not just Url, and it is parsed again into a new
                // object.
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jResult = null;
                bool isSuccessed = result.StatusCode == HttpStatusCode.OK;
                if (isSuccessed)
                {
                    // JObject.Parse throws on a non-object body, so the catch logs it and no tip
                    // is shown.
                    jResult = JObject.Parse(result.Html);
                    if (jResult != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jResult["Code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jResult["Value"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("showTip('" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveURLSetting failed: " + ex.ToString());
            }
        }
    }
}
