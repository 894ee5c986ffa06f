/*
 * Saves a list of system settings for the page. The whole job is queued through the UI thread: the
 * JSON array becomes a list and goes to a SaveSystemSettings overload that takes that list, and
 * the reply's errorcode field decides which message script runs. The page's callback then receives
 * its original arguments plus the numeric code, so it learns the outcome either way.
 */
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

        #region Save System Settings
        public void SaveSystemSettings(string jsarray, int accessway, string op, IJavascriptCallback callback)
        {
            // The outer action goes through InvokeOnUiThreadIfRequired, so the request itself runs
            // on the form's UI thread.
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
                    // Because code starts as error, a non-OK status and a body that does not parse
                    // both report failure.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jobject = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jobject != null)
                        {
                            // This reply's code is read from errorcode, not from the code field
                            // the other settings calls use.
                            code = (EnumErrorCode)CheckData.Check_Int(jobject["errorcode"]);
                        }
                    }
                    // This point already runs on the UI thread, so the inner action runs directly
                    // and is not queued again.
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
