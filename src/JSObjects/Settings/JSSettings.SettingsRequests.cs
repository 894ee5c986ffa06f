/*
 * Runs the settings page's server calls. Each request posts to a server endpoint with
 * authentication, turns the reply into a JObject plus an error code, and passes a response object
 * to the owner form's UI thread, where Show runs JavaScript in the settings page to report the
 * result. Send blocks on the HTTP call and hands only the display step to the UI thread. Each
 * response reaches the form through its request's owner. An exception in Send is logged and
 * nothing is shown.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    ///     系统设置
    /// </summary>
    public partial class JSSettings
    {
        private sealed partial class SettingsRequest
        {
            /// <summary>
            /// Posts the json string, re-parsed into an object, to the logoustatus endpoint and
            /// builds a SettingsResponse from the reply.
            /// </summary>
            internal void Send()
            {
                try
                {
                    var response = new SettingsResponse();
                    response.request = this;
                    string url = Config.ServerURL + @"logoustatus";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    // The response starts as error with no data, so a non-OK status or an unusable
                    // body ends in Show's generic error branch.
                    response.jData = null;
                    response.code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // A body that parses to an array or plain value becomes null here and
                        // keeps the error code; malformed JSON throws and is caught below.
                        response.jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (response.jData != null)
                        {
                            // The integer from the reply is cast straight to EnumErrorCode, so a
                            // number with no named member falls through to Show's final else.
                            response.code = (EnumErrorCode)CheckData.Check_Int(response.jData[""]);
                        }
                    }
                    ((Control)owner.parentForm).InvokeOnUiThreadIfRequired(response.Show);
                }
                catch (Exception ex)
                {
                    // On failure no response is passed to the form, so the page gets no script
                    // call for this request.
                    LogHelper.Log("系统语言:" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Carries SettingsRequest's outcome to the UI thread. Show gives success, account_expired
        /// and appid_error their own scripts and sends every other code to the String52 message.
        /// </summary>
        private sealed class SettingsResponse
        {
            public EnumErrorCode code;
            public JObject jData;
            public SettingsRequest request;

            internal void Show()
            {
                var form = (FSettings)request.owner.parentForm;
                if (code == EnumErrorCode.success)
                {
                    // On success only one member of the reply is serialized, compactly, into the
                    // script, not the whole reply.
                    form.ExecuteJavascript("" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
                }
                else if (code == EnumErrorCode.account_expired)
                {
                    form.ExecuteJavascript("" + Setting.String57 + "");
                }
                else if (code == EnumErrorCode.appid_error)
                {
                    form.ExecuteJavascript("" + Setting.String59 + "");
                }
                else
                {
                    form.ExecuteJavascript("" + Setting.String52 + "");
                }
            }
        }

        /// <summary>
        /// Follows the same flow as SettingsRequest but posts to the account endpoint.
        /// </summary>
        private sealed class SecretRequest
        {
            public string json;
            public JSSettings owner;

            internal void Send()
            {
                try
                {
                    var response = new SecretResponse();
                    response.request = this;
                    string url = Config.ServerURL + @"account";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    response.jData = null;
                    response.code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        response.jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (response.jData != null)
                        {
                            response.code = (EnumErrorCode)CheckData.Check_Int(response.jData[""]);
                        }
                    }
                    ((Control)owner.parentForm).InvokeOnUiThreadIfRequired(response.Show);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Show tells apart only success and appidandsecret_error; any other code, including the
        /// error default, shows String52.
        /// </summary>
        private sealed class SecretResponse
        {
            public EnumErrorCode code;
            public JObject jData;
            public SecretRequest request;

            internal void Show()
            {
                var form = (FSettings)request.owner.parentForm;
                if (code == EnumErrorCode.success)
                {
                    form.ExecuteJavascript("" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
                }
                else if (code == EnumErrorCode.appidandsecret_error)
                {
                    form.ExecuteJavascript("" + Setting.String58 + "");
                }
                else
                {
                    form.ExecuteJavascript("" + Setting.String52 + "");
                }
            }
        }

        private sealed partial class QueryRequest
        {
            public JSSettings owner;
            public string callback;

            /// <summary>
            /// Posts with no body and reduces the reply to a success flag, which is true only when
            /// the status is OK, the body is a JSON object and its code is success.
            /// </summary>
            internal void Send()
            {
                try
                {
                    var response = new QueryResponse();
                    response.request = this;
                    string url = Config.ServerURL + "";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, null);
                    response.success = false;
                    response.jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        response.jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (response.jData != null)
                        {
                            var code = (EnumErrorCode)CheckData.Check_Int(response.jData[""]);
                            if (code == EnumErrorCode.success)
                            {
                                response.success = true;
                            }
                        }
                    }
                    ((Control)owner.parentForm).InvokeOnUiThreadIfRequired(response.Show);
                }
                catch (Exception ex)
                {
                    // Like the other requests, a thrown exception is only logged and
                    // QueryResponse.Show is not scheduled.
                    LogHelper.Log("检查文件更新:" + ex.ToString());
                }
            }
        }
    }
}
