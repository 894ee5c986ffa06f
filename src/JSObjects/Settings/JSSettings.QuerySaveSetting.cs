/*
 * Queries and saves settings by posting JSON with authentication to server endpoints built from
 * Config.ServerURL, then reading an integer result code from the JSON reply. The code starts as
 * error and becomes the server's value only after an OK status, so failed requests take the
 * failure path. Results are delivered on the form's UI thread: a query passes its data to a
 * JavaScript callback or shows a message script, and a save passes the code to a delegate.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code;
using LandaTix.Code.Enums;
using LandaTix.Code.Common;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Each API constant is appended directly to Config.ServerURL, so the base URL must supply
        /// any needed separator.
        /// </summary>
        private const string SettingQueryApi = "SETTING_QUERY_API";
        private const string SettingSaveApi = "SETTING_SAVE_API";
        private const string ResultCodeKey = "RESULT_CODE_KEY";
        private const string ResultDataKey = "RESULT_DATA_KEY";
        private const string MessageScriptPrefix = "MESSAGE_SCRIPT_PREFIX";
        private const string MessageScriptSuffix = "MESSAGE_SCRIPT_SUFFIX";
        private const string SaveSuccessScript = "SAVE_SUCCESS_SCRIPT";
        private const string ErrorLogPrefix = "ERROR_LOG_PREFIX";

        private void QuerySetting(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + SettingQueryApi;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                // Any status other than OK skips parsing and leaves code as error.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResultCodeKey]);
                    }
                }

                // Both callback execution and script injection go through the form, so they run on
                // its UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // jData cannot be null here, since a success code can only be read from a
                        // parsed reply.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ResultDataKey], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(MessageScriptPrefix + Res.Setting.String1 + MessageScriptSuffix);
                    }
                });
            }
            catch (Exception ex)
            {
                // A malformed param or reply, or an HTTP failure, ends here before the UI call, so
                // the callback never runs.
                LogHelper.Log(ErrorLogPrefix + ex.ToString());
            }
        }

        private void SaveSetting(string param, Action<EnumErrorCode> onSaved)
        {
            try
            {
                // param must be JSON object text, or parsing throws before any request is sent.
                JObject data = JObject.Parse(param);
                string url = Config.ServerURL + SettingSaveApi;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, data);
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    JObject jResult = JObject.Parse(result.Html);
                    if (jResult != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jResult[ResultCodeKey]);
                    }
                }

                // onSaved also receives error when the status was not OK.
                parentForm.InvokeOnUiThreadIfRequired(() => onSaved(code));
            }
            catch (Exception ex)
            {
                // When an exception is caught here, onSaved is not called at all.
                LogHelper.Log(ErrorLogPrefix + ex.ToString());
            }
        }
    }
}
