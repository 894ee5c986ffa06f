/*
 * Bridges page JavaScript to two authenticated server handlers, one for user info and one for
 * starting a password update. Each method posts the caller's JSON, counts the call as a success
 * only when the HTTP status is OK and the response's "code" maps to the success value, and then
 * runs the named JavaScript callback on the form's UI thread. On success the callback gets the
 * response's "data"; otherwise it gets a failure object with a localized message. An exception
 * raised before the UI step is logged, and no callback runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
        public void UpdateUserInfo(string json, string callback)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                // Input that parses to null, such as the literal "null", ends the call without
                // running any callback.
                if (jo == null)
                {
                    return;
                }
                else
                {
                    // Page and size are read here only so they can be echoed back into the
                    // response data. The server still receives the whole original JSON.
                    int page = CheckData.Check_Int(jo["page"]);
                    int size = CheckData.Check_Int(jo["size"]);

                    string actionUrl = Config.ServerURL + "/api/UserUpdateUserInfo.ashx";
                    // The JSON is parsed into a token before posting, rather than sent as a raw
                    // string.
                    HttpResult result = HttpModule.HttpPost_WithAuth(actionUrl, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;

                            }
                        }
                    }
                    // Capturing success and jData lets the HTTP work run off the UI thread, while
                    // the browser call is marshalled onto it.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // This merges the caller's paging values into the server's data, so
                            // the callback sees them beside the returned fields.
                            jData["data"]["page"] = page;
                            jData["data"]["size"] = size;
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            // Failures of every kind share the shape {"success":false,"msg":...}:
                            // a non-OK status, a body that is not a JSON object, or a non-success
                            // code.
                            this.parentForm.ExecuteJavascript(callback + "({\"success\":false,\"msg\":\"" + Res.Setting.String1 + "\"})");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.BaseStrings.Title_UnknownError + ex);
            }
        }

        public void InitUpdateUserPass(string json, string callback)
        {
            try
            {
                // Unlike UpdateUserInfo, the input is not checked for null first.
                string actionUrl = Config.ServerURL + "/api/UserInitUpdateUserPass.ashx";
                HttpResult result = HttpModule.HttpPost_WithAuth(actionUrl, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (errorCode == EnumErrorCode.success)
                        {
                            success = true;

                        }
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(callback + "({\"success\":false,\"msg\":\"" + Res.Setting.String52 + "\"})");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.BaseStrings.Title_UnknownError + ex);
            }
        }

	}
}
