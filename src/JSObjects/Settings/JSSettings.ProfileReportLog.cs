/*
 * Exposes three methods to page JavaScript. Each starts a background thread that sends the JSON
 * text it is given, as an authenticated POST, to a server endpoint, and reads the numeric code
 * field from the JSON reply. It then switches to the UI thread to report the outcome. SetProfile
 * answers through the supplied callback, while SetReportLog and GetUserInfo ignore the callback
 * and run script on parentForm instead.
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
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置相关的JS对象
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 发送请求以设置个人资料
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="callback">请求的回调</param>
        public void SetProfile(string param, IJavascriptCallback callback)
        {
            // A separate thread keeps the blocking HTTP call off the calling thread, so the method
            // returns before the request finishes.
            new System.Threading.Thread(() =>
            {
                // An exception from the request or from parsing is only logged, and the page then
                // gets no reply at all.
                try
                {
                    string url = Config.ServerURL + "/user/set_profile";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, param.fromJson());
                    // Starting at error means a non-200 status or an unusable body falls through
                    // to the failure branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as JObject" cast yields null for a JSON array or scalar reply,
                        // which leaves code at error.
                        jData = result.Html.fromJson() as JObject;
                        if (jData != null)
                        {
                            // The reply's code field is read as an int and cast to the enum, so
                            // only a value equal to success counts as success.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[FieldName.Code]);
                        }
                    }

                    // The callback must run on the UI thread, and it uses the code and jData
                    // computed on this worker thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // jData is never null here, because code only becomes success after jData
                        // has been parsed.
                        if (code == EnumErrorCode.success)
                        {
                            //successfully
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[FieldName.Data], Formatting.None), code);
                        }
                        else
                        {
                            // The failure path still passes the code as the second argument, so
                            // the JavaScript side can tell the cases apart by it.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(Setting.String1), code);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("请求设置profile发生异常：" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 设置行为日志开关
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="callback">请求的回调</param>
        public void SetReportLog(string param, IJavascriptCallback callback)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    // This uses the same endpoint as SetProfile, and only the way the result is
                    // reported differs.
                    string url = Config.ServerURL + "/user/set_profile";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[FieldName.Code]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            //successfully
                            parentForm.ExecuteJavascript("(" + JsonConvert.SerializeObject(jData[FieldName.Data], Formatting.None) + ",3)");
                        }
                        else
                        {
                            // Setting.String52 is inserted without JSON quoting, so its content is
                            // treated as script text.
                            parentForm.ExecuteJavascript("(" + Setting.String52 + ")");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("请求设置report log发生异常：" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="callback">请求的回调</param>
        public void GetUserInfo(string param, IJavascriptCallback callback)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/user/get_userinfo";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // jData stays local here because none of the reply data is passed back to
                        // the page.
                        JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[FieldName.Code]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // On success the script runs with an empty argument list and carries no
                        // user data.
                        if (code == EnumErrorCode.success)
                        {
                            //successfully
                            parentForm.ExecuteJavascript("()");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("(" + Setting.String52 + ")");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Logging is the only handling, so a failed request is visible only in the
                    // log.
                    LogHelper.Log("请求获取UserInfo发生异常：" + ex.ToString());
                }
            }).Start();
        }
    }
}
