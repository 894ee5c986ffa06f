/*
 * Sends a settings change from the page to the server with an authenticated POST and reports the
 * outcome to a named JavaScript callback as a JSON object with state and msg fields. The HTTP call
 * and reply parsing run on the calling thread; only the script execution is marshalled onto the
 * form's UI thread. Success requires an OK status, a JSON-object body, and a state field equal to
 * the success code; anything else reports state 0.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void UpdateAvatar(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/WS/Settings.ashx?action=UpdateAvatar";
                // The incoming JSON is deserialized without validation and forwarded as the
                // request body.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject((string)httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Data.state]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                // The delegate captures success and jData, which are fixed before the marshalled
                // callback runs.
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate {

                    if (success)
                    {
                        // The server's msg token is serialized to JSON text first, so the page
                        // receives it as a string nested inside msg, e.g. {"a":1} arrives as
                        // "{\"a\":1}".
                        parentForm.ExecuteJavascript(callback + "(" + ToSettingsResultJson(1, JsonConvert.SerializeObject(jData[Data.msg], Formatting.None)) + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "(" + ToSettingsResultJson(0, Setting.String52) + ")");
                    }
                }));
            }
            catch (Exception exception)
            {
                // Any exception, including malformed input JSON, is only logged and the callback
                // is never invoked.
                LogHelper.Log("UpdateAvatar_Err:" + exception.ToString());
            }
        }

        private static string ToSettingsResultJson(int state, string msg)
        {
            JObject result = new JObject(new JProperty("state", state), new JProperty("msg", msg));
            return JsonConvert.SerializeObject(result, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
        }

        public void UpdateMyInfo(string json, string callback)
        {
            try
            {
                JObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(json);
                // Without ux_id the method returns silently and the page never hears back.
                if (data == null || data["ux_id"] == null)
                {
                    return;
                }
                string url = Config.ServerURL + "/WS/Settings.ashx?action=UpdateMyInfo";
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, data);
                bool success = false;
                JObject jData = null;
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject((string)httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Data.state]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate {

                    if (success)
                    {
                        // On success the page gets back the data it sent, not the server's reply.
                        parentForm.ExecuteJavascript(callback + "(" + ToSettingsResultJson(1, data?.ToString()) + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "(" + ToSettingsResultJson(0, Setting.String52) + ")");
                    }
                }));
            }
            catch (Exception exception)
            {
                LogHelper.Log("UpdateMyInfo_Err:" + exception.ToString());
            }
        }
    }
}
