/*
 * Sends settings and password-change requests from the page to the server, each as an
 * authenticated JSON post on a background task, and reports the outcome back on the UI thread. All
 * three methods follow the same path: the JSON text from the page is deserialized and posted, and
 * the reply is reduced to an EnumErrorCode. That code stays error unless the status is 200 and the
 * body parses to a JSON object, whose Lang.KeyCode value is then cast to the enum. The result is
 * shown by running script in parentForm, by invoking the page callback, or through
 * ShowSubmitSettingResult.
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
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// The callback is executed, with no arguments, only on success; any other code shows a
        /// layer.msg popup instead.
        /// </summary>
        public void modifyPWD(string param, IJavascriptCallback callback)
        {
            // Task.Run keeps the blocking HTTP call off the calling thread, so the method returns
            // before the request finishes.
            Task.Run(delegate
            {
                try
                {
                    string url = Config.ServerURL + "/api/Base/ModifyPWD";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // A non-200 status, or a body that parses to something other than an object (a
                    // JSON array gives a JArray, so the as-cast yields null), leaves code at error
                    // and takes the default branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    // Declared outside the if block so the UI delegate can read the server message
                    // when the request fails.
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // The integer is cast without a range check, so a number with no
                            // matching EnumErrorCode member also falls to the default branch.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.KeyCode]);
                        }
                    }
                    //执行js
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        switch (code)
                        {
                            case EnumErrorCode.success:
                                callback.ExecuteAsync();
                                break;
                            default:
                                // jData is null when the status was not OK; otherwise a message
                                // equal to Lang.JsonMsgDeviceIDFail selects Setting.String81
                                // instead of the general Setting.String52.
                                bool flag = jData != null && CheckData.Check_String(jData[Lang.KeyMsg]) == Lang.JsonMsgDeviceIDFail;
                                if (flag)
                                {
                                    parentForm.ExecuteJavascript(String.Concat("layer.msg('", Setting.String81, "');"));
                                }
                                else
                                {
                                    parentForm.ExecuteJavascript(String.Concat("layer.msg('", Setting.String52, "');"));
                                }
                                break;
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions from the request, parsing or UI dispatch end here and are only
                    // logged, so the page gets neither callback nor message.
                    LogHelper.Log(Lang.Str_Error + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Same request flow as modifyPWD; success runs the script in Lang.Js_SaveSetting_Success
        /// rather than the callback.
        /// </summary>
        public void saveSetting(string param, IJavascriptCallback callback)
        {
            Task.Run(delegate
            {
                try
                {
                    string url = Config.ServerURL + "/api/Setting/Save";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.KeyCode]);
                        }
                    }
                    //执行js
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        switch (code)
                        {
                            case EnumErrorCode.success:
                                parentForm.ExecuteJavascript(Lang.Js_SaveSetting_Success);
                                break;
                            default:
                                parentForm.ExecuteJavascript(String.Concat("layer.msg('", Setting.String52, "');"));
                                break;
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Lang.Str_Error + ex.ToString());
                }
            });
        }

        /// <summary>
        /// The endpoint path comes from Lang.Url_SubmitSetting, and the result is shown by
        /// ShowSubmitSettingResult rather than by script built here.
        /// </summary>
        public void submitSetting(string param)
        {
            Task.Run(delegate
            {
                try
                {
                    string url = Config.ServerURL + Lang.Url_SubmitSetting;

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.KeyCode]);
                        }
                    }
                    // ShowSubmitSettingResult runs through InvokeOnUiThreadIfRequired, as the
                    // other methods' script calls do, and receives error whenever the response
                    // could not be read.
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        ShowSubmitSettingResult(code);
                    });
                }
                catch (Exception ex)
                {
                    // Uses its own log prefix so failures from this method can be told apart from
                    // the other two.
                    LogHelper.Log(Lang.Str_SubmitSetting_Error + ex.ToString());
                }
            });
        }
    }
}
