using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json.Serialization;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Runs in the background and replies to the page by calling the named callback on success,
        /// or by showing an error tip on failure.
        /// </summary>
        public void SetPassword(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    string url = Config.ServerURL + "client_api.php?&action=change_pwd";
                    LandaTix.Code.Common.HttpResult result;
                    JObject jData;
                    bool httpSuccess = false, hasData = false;
                    LandaTix.Code.Enums.EnumErrorCode errorCode;
                    result = HttpModule.HttpPost_WithAuth(url, null);
                    success = false;
                    jData = null;

                    httpSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (httpSuccess)
                    {
                        // A reply that parses to an array or a scalar becomes null under "as", so
                        // it counts as failure. Text that is not valid JSON throws and reaches the
                        // catch.
                        jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        hasData = jData != null;
                        if (hasData)
                        {
                            // Only the exact success error code counts as success. Any other code,
                            // including an unknown one, shows the error tip.
                            errorCode = (LandaTix.Code.Enums.EnumErrorCode)(LandaTix.Code.Common.CheckData.Check_Int(jData[(string.Empty + "errcode").ToString()]));
                            bool rez;
                            rez = errorCode == LandaTix.Code.Enums.EnumErrorCode.success;

                            if (rez)
                            {
                                success = true;
                            }
                        }
                    }
                    // The result is computed on the worker thread, and ExecuteJavascript runs on
                    // the form's UI thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // jData is never null here, because success is set only after the
                            // reply parsed as an object. errmsg is serialized as JSON so it
                            // reaches the callback as a valid JavaScript value after the null
                            // error argument.
                            this.parentForm.ExecuteJavascript(callback + "(null," + JsonConvert.SerializeObject(jData[(string.Empty + "errmsg").ToString()], Formatting.None) + ")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("javascript:showErrorTip(\"" + Setting.String1 + "\")");
                        }
                    });
                }
                catch (Exception e)
                {
                    // Any exception ends here: it is only logged, and the page gets neither the
                    // callback nor an error tip.
                    LogHelper.Log("SetPassword error:" + e.ToString());
                }
            });
        }

        /// <summary>
        /// Posts the page's profile fields and then shows a success tip or an error tip.
        /// </summary>
        public void UpdatePersonInfo(string json, string callback)
        {
            Task.Run(() =>
            {
                bool success = false;
                try
                {
                    string url = Config.ServerURL + (string.Empty + "client_api.php?&action=updatebaseinfo").ToString();
                    LandaTix.Code.Common.HttpResult result;
                    Newtonsoft.Json.Linq.JObject jData = null;
                    bool httpSuccess = false, hasData = false;
                    LandaTix.Code.Enums.EnumErrorCode errorCode;
                    // If the page sends malformed JSON, this throws before any request is made,
                    // and the error is only logged.
                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    success = false;
                    jData = null;
                    httpSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (httpSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        hasData = !(jData == null);
                        if (hasData)
                        {
                            errorCode = (LandaTix.Code.Enums.EnumErrorCode)(LandaTix.Code.Common.CheckData.Check_Int(jData[(string.Empty + "errcode").ToString()]));
                            bool rez;
                            rez = errorCode == LandaTix.Code.Enums.EnumErrorCode.success;

                            if (rez)
                            {
                                success = true;
                            }
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            this.parentForm.ExecuteJavascript("javascript:showSuccessTip(\"" + Setting.String29 + "\")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("javascript:showErrorTip(\"" + Setting.String52 + "\")");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("UpdatePersonInfo error:" + e.ToString());
                }
            });
        }
    }
}
