namespace LandaTix.Code.JSObjects.Settings
{
    using CefSharp;
    using CefSharp.WinForms;
    using CefSharp.WinForms.Internals;
    using LandaTix.Code;
    using LandaTix.Code.Common;
    using LandaTix.Code.Enums;
    using LandaTix.Forms;
    using LandaTix.Res;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Net;

    public partial class JSSettings
    {
        public void GetSystemSettings(IJavascriptCallback callback)
        {
            // This body, including the HTTP post, runs on the UI thread. The inner wrapper below
            // therefore runs inline.
            new Action(delegate {
                try
                {
                    string requestURI = Config.ServerURL + "/Account/GetSystemSettings";
                    HttpResult result = HttpModule.HttpPost_WithAuth(requestURI, null);
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // If the reply is not a JSON object, this cast gives null. success then
                        // stays false and no exception is thrown.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode) CheckData.Check_Int(jData["errorcode"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    new Action(delegate {
                        // jData is null when the status is not OK, and it is passed on that way
                        // with success false.
                        returnJSONObject(jData, success, callback);
                    }).InvokeOnUiThreadIfRequired(parentForm);
                }
                catch (Exception exception)
                {
                    // When an exception is caught here, the callback is never invoked.
                    LogHelper.Log("GetSystemSettings >>" + exception.ToString());
                }
            }).InvokeOnUiThreadIfRequired(parentForm);
        }

        public void GetSystemSettings(string param, IJavascriptCallback callback)
        {
            new Action(delegate
            {
                try
                {
                    string requestURI = Config.ServerURL + Public.String99;
                    HttpResult result = HttpModule.HttpPost_WithAuth(requestURI, JObject.Parse(param));
                    // Starts as error so that a non-OK status takes the error branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // If the reply is not a JSON object, Parse throws. The catch logs it and
                        // the page gets neither a callback nor a message.
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["errorcode"]);
                        }
                    }
                    new Action(delegate
                    {
                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            // Only the "data" member is sent back, as compact JSON text together
                            // with the code.
                            callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(jData["data"], Formatting.None), code });
                        }
                        else
                        {
                            // On failure the callback is not invoked. The page only sees this
                            // message.
                            parentForm.ExecuteJavascript("showError('" + Setting.String1 + Public.String32);
                        }
                    }).InvokeOnUiThreadIfRequired(parentForm);
                }
                catch (Exception exception)
                {
                    LogHelper.Log("GetSystemSettings >>" + exception.ToString());
                }
            }).InvokeOnUiThreadIfRequired(parentForm);
        }

        #region Save System Settings
        public void SaveSystemSettings(string jsarray, int accessway, string op, IJavascriptCallback callback)
        {
            new Action(delegate
            {
                try
                {
                    JArray jarray = JsonConvert.DeserializeObject<JArray>(jsarray);
                    // A "null" or empty input returns silently, with no callback and no message.
                    if (jarray == null)
                    {
                        return;
                    }
                    HttpResult result = SaveSystemSettings(jarray.ToObject<List<object>>());
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jobject = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jobject != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jobject["errorcode"]);
                        }
                    }
                    new Action(delegate
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("showSuccess('" + Public.String34 + Public.String32);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showError('" + Public.String33 + Public.String32);
                        }
                        // Runs on both success and failure. It echoes the caller's arguments with
                        // the code as an int.
                        callback.ExecuteAsync(new object[] { jsarray, accessway, op, (int)code });
                    }).InvokeOnUiThreadIfRequired(parentForm);
                }
                catch (Exception exception)
                {
                    LogHelper.Log("SaveSystemSettings >>" + exception.ToString());
                }
            }).InvokeOnUiThreadIfRequired(parentForm);
        }
        #endregion
    }
}
