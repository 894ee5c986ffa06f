/*
 * Three settings actions called from page JavaScript each run on a thread-pool task. Each one
 * posts the caller's JSON to a server endpoint and reads an integer "result" code from the reply.
 * Back on the UI thread, it runs the page's callback on success or shows a fixed alert otherwise.
 * The methods share one flow and differ only in endpoint path and log prefix. Each returns at
 * once, so the page learns the outcome only through the callback or the alert.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// The param string is parsed as JSON and posted with authentication to the ChangePassword
        /// endpoint. On success the callback is invoked with no arguments.
        /// </summary>
        public void ChangePassword_Async(string param, IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/ChangePassword";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // The code starts as error, so a non-OK status or a reply that does not parse
                    // to a JSON object ends in the alert path.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jo = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jo != null)
                        {
                            // The "result" token is converted to an int and cast to the enum. For
                            // a reply of {"result": n}, n becomes the code compared with success
                            // below.
                            code = (EnumErrorCode)CheckData.Check_Int(jo["result"]);
                        }
                    }

                    // The callback and the alert are marshalled to the form's UI thread because
                    // the HTTP work ran on a pool thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            jscb.ExecuteAsync();
                        }
                        else
                        {
                            // Any code other than success, including the default error left by a
                            // failed request, shows the same alert text.
                            this.parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions from parsing param, sending the request or reading the reply are
                    // logged with the method name. The page then gets neither the callback nor the
                    // alert.
                    LogHelper.Log("ChangePassword_Async::" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// This follows the same flow as ChangePassword_Async, against the ClearData endpoint.
        /// </summary>
        public void ClearData_Async(string param, IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/ClearData";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jo = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jo != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jo["result"]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            jscb.ExecuteAsync();
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ClearData_Async::" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// This follows the same flow against the SaveSettings endpoint. Because param is parsed
        /// before sending, a string that is not valid JSON throws inside the task and is only
        /// logged.
        /// </summary>
        public void SaveSettings_Async(string param, IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/SaveSettings";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jo = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jo != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jo["result"]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            jscb.ExecuteAsync();
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "');");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // The log prefix names the method, so failures of the three actions can be
                    // told apart.
                    LogHelper.Log("SaveSettings_Async::" + ex.ToString());
                }
            });
        }
    }
}
