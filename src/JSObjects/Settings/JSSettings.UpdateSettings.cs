/*
 * Takes settings JSON from page script, sends it to the server, reads a numeric result code from
 * the response body and returns it to a JavaScript callback on the UI thread. SaveSystemSettings
 * hands the parsed object to SaveSystemSetting, while UpdateSettings posts it with authentication
 * to the settings endpoint under Config.ServerURL; both then decode the response the same way.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {


        public void SaveSystemSettings(string json, IJavascriptCallback callback, string sender)
        {
            try
            {
                var obj = JObject.Parse(json);
                var result = SaveSystemSetting(obj);
                JObject data = null;
                // Stays error unless the status is OK and the body deserializes to a JSON object;
                // for example, a 500 reply or an array body reports error.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject((result).Html) as JObject;
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data[Res.Public.String67]);
                    }
                }
                // The callback receives the original request JSON, the code and the sender, run on
                // the UI thread through parentForm.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    callback.ExecuteAsync(json, (int)code, sender);
                });
            }
            catch (Exception ex)
            {
                // Any failure, including malformed input JSON, lands here, so the callback is
                // never executed.
                LogHelper.Log("UpdateSystemSetting" + ex.ToString());
            }
        }


        public void UpdateSettings(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "api/settings";
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(json));
                JObject data = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject((result).Html) as JObject;
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data[Res.Public.String67]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    callback.ExecuteAsync(json, (int)code);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateSettings" + ex.ToString());
            }
        }
    }
}
