/*
 * Lets the settings page read and save message settings. Each method runs a background task that
 * sends an authenticated POST to Config.ServerURL plus a resource path and reads a numeric code
 * from the JSON reply. On success, the reply's data member goes back to the page as compact JSON,
 * on the form's UI thread. On failure, a script built from resource strings runs on the FSettings
 * form. Exceptions inside the task are only logged, and the page gets no result.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取社交设置
        /// </summary>
        /// <param name="callback"></param>
        public void GetMessageSetting(CefSharp.IJavascriptCallback callback)
        {
            // Running on the thread pool keeps the blocking HTTP call off the calling thread.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + Res.Setting.String52;
                    HttpResult ret = HttpModule.HttpPost_WithAuth(url, null);
                    // Any status other than 200 skips parsing and leaves the code at error, so the
                    // failure script runs.
                    bool ok = ret.StatusCode == System.Net.HttpStatusCode.OK;
                    JObject jData = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (ok == true)
                    {
                        // JObject.Parse throws on a body that is not a JSON object, so the catch
                        // logs it and the callback is never invoked.
                        jData = JObject.Parse(ret.Html);
                        if (jData != null)
                        {
                            // Only a code field that converts to EnumErrorCode.success counts as
                            // success.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Public.String34]);
                        }
                    }
                    else
                    {
                        jData = null;
                        code = EnumErrorCode.error;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool isSuccess = (code == EnumErrorCode.success);
                        if (isSuccess == true)
                        {
                            // Only the data member of the reply is returned, serialized on a
                            // single line.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Res.Setting.String53], Newtonsoft.Json.Formatting.None));
                        }
                        else
                        {
                            ((FSettings)(this.parentForm)).ExecuteJavascript(Res.Setting.String83 + Res.Public.String33 + Res.Setting.String48);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Setting.String86 + ex.ToString());
                }
            });
        }
        /// <summary>
        /// Here the callback is the name of a script function, and on success the serialized data
        /// is placed between two resource strings after that name and run as script.
        /// </summary>
        public void UpdateMessageSetting(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = (string)(Config.ServerURL + Res.Setting.String51);
                    // Incoming json that is a JSON array or primitive makes the cast throw, and
                    // the error is only logged.
                    HttpResult ret = HttpModule.HttpPost_WithAuth(url, (JObject)JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    bool ok = ret.StatusCode == System.Net.HttpStatusCode.OK;
                    if (ok == true)
                    {
                        // The as cast yields null for a reply that is not an object, so that case
                        // runs the failure script instead of throwing.
                        jData = JsonConvert.DeserializeObject(ret.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Public.String34]);
                            bool ok2 = (code == EnumErrorCode.success);
                            if (ok2 == true)
                            {
                                success = true;
                            }
                        }
                    }
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success == true)
                        {
                            ((FSettings)(this.parentForm)).ExecuteJavascript(callback + Res.Setting.String78 + JsonConvert.SerializeObject(jData[Res.Setting.String53], Newtonsoft.Json.Formatting.None) + Res.Setting.String79);
                        }
                        else
                        {
                            ((FSettings)(this.parentForm)).ExecuteJavascript(Res.Setting.String83 + Res.Setting.String52 + Res.Setting.String48);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Setting.String84 + ex.ToString());
                }
            });
        }
    }
}
