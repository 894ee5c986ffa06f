/*
 * Connects browser-side JavaScript to the server for reading and uploading system settings. Each
 * public method does its HTTP call on the calling thread and reads an integer error code from the
 * JSON reply. It then moves to the main form's UI thread and either runs the JavaScript callback
 * or runs an error script on the form. Exceptions are written to the log instead of being passed
 * back to the script.
 */
using System;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public void UploadSystemSetting(IJavascriptCallback callback, string param)
        {
            try
            {
                // The cast throws if parentForm is not an FMain; that exception lands in the catch
                // below and is only logged, so the callback never runs.
                var f = (FMain)this.parentForm;
                string url = Config.ServerURL + Setting.String156752;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                // Starts as error so that a non-OK status or a reply that is not a JSON object
                // falls through to the error script.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // The int read from the reply is cast straight to the enum, so any value
                        // other than success, including one with no named member, takes the
                        // failure branch.
                        code = (EnumErrorCode)(jData[Setting.String11262].Check_Int());
                    }
                }
                // The lambda captures code computed off the UI thread; only the callback or the
                // script call is marshalled.
                f.InvokeOnUiThreadIfRequired(() =>
                {
                    bool success = code == EnumErrorCode.success;
                    if (success)
                    {
                        // This variant tells the script only that the upload succeeded and passes
                        // it no data.
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        f.ExecuteJavascript(Setting.String55566 + Setting.String52 + Setting.String19316);
                    }
                });
            }
            catch (Exception exc)
            {
                LogHelper.Log(Setting.String157966 + exc.ToString());
            }
        }

        public void UploadSystemSettingAsync(IJavascriptCallback callback, string param)
        {
            try
            {
                var f = (FMain)this.parentForm;
                string url = Config.ServerURL + Setting.String156752;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                EnumErrorCode code = EnumErrorCode.error;
                // Declared outside the status check so the UI lambda can read the payload field
                // from it after a success.
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(jData[Setting.String11262].Check_Int());
                    }
                }
                f.InvokeOnUiThreadIfRequired(() =>
                {
                    bool success = code == EnumErrorCode.success;
                    if (success)
                    {
                        // Re-serializes only the payload field, without indentation, and hands
                        // that JSON text to the callback as its single argument.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Setting.String11286], Formatting.None));
                    }
                    else
                    {
                        // Builds the same kind of error script as the plain upload, but with a
                        // different middle segment.
                        f.ExecuteJavascript(Setting.String55566 + Setting.String1 + Setting.String19316);
                    }
                });
            }
            catch (Exception exc)
            {
                LogHelper.Log(Setting.String157966 + exc.ToString());
            }
        }

        public void GetSystemSetting(IJavascriptCallback callback)
        {
            try
            {
                var f = (FMain)this.parentForm;

                // Delegates the request to the GetSystemSetting overload that takes a parameter
                // name, then handles the reply the same way as the upload methods.
                HttpResult result = this.GetSystemSetting(new SystemParameterName<string>(Setting.String158014));

                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(jData[Setting.String11262].Check_Int());
                    }
                }
                f.InvokeOnUiThreadIfRequired(() =>
                {
                    bool success = code == EnumErrorCode.success;
                    if (success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Setting.String11286], Formatting.None));
                    }
                    else
                    {
                        // Its error script and its log prefix differ from the other methods', so
                        // the page and the log can tell this failure apart.
                        f.ExecuteJavascript(Setting.String102950 + Setting.String1 + Setting.String19316);
                    }
                });
            }
            catch (Exception exc)
            {
                LogHelper.Log(Setting.String158050 + exc.ToString());
            }
        }

        public void GetSystemSettingAsync(IJavascriptCallback callback)
        {
            try
            {
                var f = (FMain)this.parentForm;

                HttpResult result = this.GetSystemSetting(new SystemParameterName<string>(Setting.String158162));

                // Only an OK status leads to any UI work; any other status runs neither the
                // callback nor the error script and logs nothing.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    f.UIThread(() =>
                    {
                        // Unlike the other methods, this one parses the reply and reads the code
                        // inside the UI-thread delegate rather than before it.
                        var jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        EnumErrorCode code = EnumErrorCode.error;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)(jData[Setting.String11262].Check_Int());
                        }
                        bool success = code == EnumErrorCode.success;
                        // The callback runs only when the code is success; on failure only the
                        // error script runs.
                        if (success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Setting.String11286], Formatting.None));
                        }
                        else
                        {
                            f.ExecuteJavascript(Setting.String55566 + Setting.String1 + Setting.String19316);
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                // The log entry is the method's own prefix followed by the full exception text,
                // stack trace included.
                LogHelper.Log(Setting.String158218 + exc.ToString());
            }
        }
    }
}
