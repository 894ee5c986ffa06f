/*
 * Serves settings-page requests from the embedded browser. A request object parses the JSON sent
 * from script and posts its fields with authentication to a server endpoint on the calling thread,
 * then fills a paired result object. The result is handed to the owning form's UI thread, where it
 * either passes data back to script or shows an alert. Each result reaches the form only through
 * its back-reference to the request and that request's owner. Exceptions raised while building or
 * sending a request are logged and not rethrown, so script gets no reply in that case.
 */
using CefSharp.WinForms.Internals;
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
        private sealed partial class DataCallbackRequest
        {
        }

        /// <summary>
        /// Carries a finished data request back to script; the caller must set code, jData and
        /// request before ShowResult runs.
        /// </summary>
        private sealed class DataCallbackResult
        {
            public EnumErrorCode code;

            public JObject jData;

            public JSSettings.DataCallbackRequest request;

            internal void ShowResult()
            {
                // Only the success code reaches the callback; any other code shows an alert, so
                // script receives no callback on failure.
                bool flag = this.code == EnumErrorCode.success;
                if (flag)
                {
                    // The data member is serialized to a compact JSON string, so script receives
                    // text rather than an object, followed by the code.
                    this.request.callback.ExecuteAsync(new object[]
                    {
                        JsonConvert.SerializeObject(this.jData[Field.data], Formatting.None),
                        this.code
                    });
                }
                else
                {
                    this.request.owner.parentForm.ExecuteJavascript(Tip.alert(Setting.String1));
                }
            }
        }

        private sealed class UserLogRequest
        {
            public string json;

            public JSSettings owner;

            internal void Run()
            {
                try
                {
                    UserLogResult result = new UserLogResult();
                    result.owner = this;
                    // A literal null input deserializes to null and Run returns without any UI
                    // update, while malformed JSON throws and is logged by the catch.
                    JObject jObject = JsonConvert.DeserializeObject<JObject>(this.json);
                    bool flag = jObject == null;
                    if (flag)
                    {
                        return;
                    }
                    string text = CheckData.Check_String(jObject[Field.key]);
                    // Page and size are kept on the result so they can be written back into the
                    // response data on the UI thread.
                    result.page = CheckData.Check_Int(jObject[Field.page]);
                    result.size = CheckData.Check_Int(jObject[Field.size]);
                    string url = Config.ServerURL + Server.get_user_log;
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new
                    {
                        page = result.page,
                        size = result.size,
                        key = text
                    });
                    // Success stays false unless the status is 200, the body is a JSON object and
                    // its error_code equals success; a 200 reply with any other error_code still
                    // ends in an alert.
                    result.success = false;
                    result.jData = null;
                    bool flag2 = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag2)
                    {
                        // The as cast yields null when the body parses to an array or a plain
                        // value, which then counts as failure.
                        result.jData = (JsonConvert.DeserializeObject(httpResult.Html) as JObject);
                        bool flag3 = result.jData != null;
                        if (flag3)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(result.jData[Field.error_code]);
                            bool success = code == EnumErrorCode.success;
                            if (success)
                            {
                                result.success = true;
                            }
                        }
                    }
                    FSettings parentForm = this.owner.parentForm;
                    // The HTTP call ran on the calling thread; only the display step is
                    // marshalled, because ExecuteJavascript works through the form.
                    ControlExtensions.InvokeOnUiThreadIfRequired(parentForm, new Action(result.ShowUserLog));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Str.raise_ajax_exception + ex.ToString());
                }
            }
        }

        private sealed class UserLogResult
        {
            public bool success;

            public JObject jData;

            public int page;

            public int size;

            public JSSettings.UserLogRequest owner;

            internal void ShowUserLog()
            {
                bool success = this.success;
                if (success)
                {
                    // Page and size from the request overwrite whatever the server put in data,
                    // e.g. a request with page 2 and size 20 always yields data with page 2 and
                    // size 20.
                    this.jData[Field.data][Field.page] = this.page;
                    this.jData[Field.data][Field.size] = this.size;
                    this.owner.owner.parentForm.ExecuteJavascript(Tip.show_loading(JsonConvert.SerializeObject(this.jData[Field.data], Formatting.None)));
                }
                else
                {
                    this.owner.owner.parentForm.ExecuteJavascript(Tip.alert(Setting.String1));
                }
            }
        }

        /// <summary>
        /// Follows the same flow as UserLogRequest but posts user_jid and size to the admin
        /// endpoint.
        /// </summary>
        private sealed class IsAdminRequest
        {
            public string json;

            public JSSettings owner;

            internal void Run()
            {
                try
                {
                    IsAdminResult result = new IsAdminResult();
                    result.request = this;
                    // There is no null guard here, so a literal null input makes the indexer below
                    // throw, which the catch logs without any UI update.
                    JObject jObject = JsonConvert.DeserializeObject<JObject>(this.json);
                    string user_jid = CheckData.Check_String(jObject[Field.user_jid]);
                    int size = CheckData.Check_Int(jObject[Field.size]);
                    string url = Config.ServerURL + Server.isAdmin;
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new
                    {
                        user_jid = user_jid,
                        size = size
                    });
                    result.success = false;
                    result.jData = null;
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag)
                    {
                        result.jData = (JsonConvert.DeserializeObject(httpResult.Html) as JObject);
                        bool flag2 = result.jData != null;
                        if (flag2)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(result.jData[Field.error_code]);
                            bool success = code == EnumErrorCode.success;
                            if (success)
                            {
                                result.success = true;
                            }
                        }
                    }
                    FSettings parentForm = this.owner.parentForm;
                    // The filled result's Show runs on the form's UI thread, after success and
                    // jData have been set.
                    ControlExtensions.InvokeOnUiThreadIfRequired(parentForm, new Action(result.Show));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Str.raise_ajax_exception + ex.ToString());
                }
            }
        }

        private sealed partial class IsAdminResult
        {
            /// <summary>
            /// These fields are set the same way as UserLogResult's: success only for a 200 JSON
            /// object reply with the success error_code, with jData holding the parsed body.
            /// </summary>
            public bool success;

            public JObject jData;

            public JSSettings.IsAdminRequest request;
        }
    }
}
