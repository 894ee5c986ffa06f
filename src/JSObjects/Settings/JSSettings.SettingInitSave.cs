/*
 * Loads and saves settings through the server and reports each outcome to the page in the parent
 * form as a JavaScript call. Each request's Run makes an authenticated HTTP POST and fills a
 * result object. A call counts as a success only when the status is 200, the body parses as a JSON
 * object and its "code" field equals success. Run then hands the result's Show method to the
 * form's UI thread, and Show picks the script to run. If Run throws, the exception is logged and
 * no script runs.
 */
using System;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        private sealed partial class InitResult
        {
            /// <summary>
            /// Chooses the page call from the error code. On success, the "msg" element goes to
            /// Script_Settings.InitData. Three known failure codes and all other codes each call
            /// Script_Settings.AccountExpired with a different Setting string appended.
            /// </summary>
            internal void ShowInitResult()
            {
                if (code == EnumErrorCode.success)
                {
                    // Formatting.None writes the JSON on one line, so it can be placed straight
                    // into the script as the call's argument.
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.InitData(" + JsonConvert.SerializeObject(jData["msg"], Formatting.None) + ");");
                }
                else if (code == EnumErrorCode.account_expired)
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String57 + "');");
                }
                else if (code == EnumErrorCode.appidandsecret_error)
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String58 + "');");
                }
                else if (code == EnumErrorCode.appid_error)
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String59 + "');");
                }
                else
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String52 + "');");
                }
            }
        }

        /// <summary>
        /// Holds the settings JSON text to post and the owner whose form shows the outcome.
        /// </summary>
        private sealed class SaveRequest
        {
            public string json;
            public JSSettings owner;

            internal void Run()
            {
                try
                {
                    SaveResult result = new SaveResult();
                    result.request = this;

                    string url = Config.ServerURL + "/api/setting/save";
                    // The JSON text is parsed before posting, so malformed text throws here and
                    // only a log entry results.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    // Stays false unless all three checks pass. For example, a 200 response whose
                    // code is not success leaves it false, and Show then calls AccountExpired with
                    // String52.
                    result.success = false;
                    JObject jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as JObject" cast turns a JSON array or null body into null, which
                        // skips the code check.
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                result.success = true;
                            }
                        }
                    }

                    // Show touches the form, so it is run on the form's UI thread: directly if
                    // already there, otherwise marshalled.
                    this.owner.parentForm.InvokeOnUiThreadIfRequired(new Action(result.Show));
                }
                catch (Exception ex)
                {
                    // After an exception, the page gets no callback for this save.
                    LogHelper.Log("SaveData : " + ex.ToString());
                }
            }
        }

        private sealed class SaveResult
        {
            public bool success;
            public SaveRequest request;

            internal void Show()
            {
                if (success)
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.SaveSuccess('" + Setting.String29 + "');");
                }
                else
                {
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String52 + "');");
                }
            }
        }

        /// <summary>
        /// Fetches the initial settings. The caller names a JavaScript function in callback, which
        /// receives the "msg" data.
        /// </summary>
        private sealed class LoadRequest
        {
            public JSSettings owner;
            public string callback;

            internal void Run()
            {
                try
                {
                    InitLoadResult result = new InitLoadResult();
                    result.request = this;

                    string url = Config.ServerURL + "/api/setting/init";
                    // The init call sends no body.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, null);

                    result.success = false;
                    // jData is kept on the result because Show needs its "msg" element.
                    result.jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        result.jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (result.jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(result.jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                result.success = true;
                            }
                        }
                    }

                    this.owner.parentForm.InvokeOnUiThreadIfRequired(new Action(result.Show));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetUserData : " + ex.ToString());
                }
            }
        }

        private sealed partial class InitLoadResult
        {
            public bool success;
            public JObject jData;
            public LoadRequest request;

            internal void Show()
            {
                if (success)
                {
                    // The callback text is used as the function expression, followed by the
                    // compact JSON argument.
                    request.owner.parentForm.ExecuteJavascript(request.callback + "(" + JsonConvert.SerializeObject(jData["msg"], Formatting.None) + ");");
                }
                else
                {
                    // A failed load appends String1, unlike a failed save, which appends String52.
                    request.owner.parentForm.ExecuteJavascript("Script_Settings.AccountExpired" + Setting.String1 + "');");
                }
            }
        }
    }
}
