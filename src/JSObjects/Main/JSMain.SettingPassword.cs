/*
 * Sends settings or a password change from the page to the server and reports the result back to
 * the page. Each method runs on a thread-pool task: it checks its input, posts with
 * HttpModule.HttpPost_WithAuth, reads an error code from the JSON reply, and then runs JavaScript
 * on parentForm through its UI thread. Exceptions are written to LogHelper and are not passed to
 * the caller.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// JSMain 主控制
    /// </summary>
    public partial class JSMain
    {
        #region Public 公开方法

        /// <summary>
        /// 保存设置
        /// </summary>
        public void SaveSetting(string json)
        {
            // The caller returns at once, before the request finishes, so it never sees the
            // outcome directly.
            Task.Run(() =>
            {
                try
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(json);
                    // If the JSON deserializes to null, nothing is sent and the page is not
                    // notified.
                    if (data == null)
                    {
                        return;
                    }

                    string url = Config.ServerURL + "";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, data);
                    JObject response = null;
                    // Starts as error, so a non-OK status or a reply that is not a JSON object is
                    // treated as a failure.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        response = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (response != null)
                        {
                            // Check_Int turns the token into an int, which is then cast to
                            // EnumErrorCode.
                            code = (EnumErrorCode)CheckData.Check_Int(response[""]);
                        }
                    }

                    // This code runs on a pool thread, so the page update is marshalled to the
                    // form's UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // Only failures run script here; a success sends nothing to the page.
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("" + Public.String33 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures such as malformed JSON are only logged, and the page gets no
                    // message.
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public void ChangePassword(string oldpwd, string newpwd)
        {
            Task.Run(() =>
            {
                try
                {
                    // A null or empty value for either password stops the request without any page
                    // feedback.
                    if (string.IsNullOrEmpty(oldpwd) || string.IsNullOrEmpty(newpwd))
                    {
                        return;
                    }

                    string url = Config.ServerURL + "";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, new { oldpwd, newpwd });
                    JObject response = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        response = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (response != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(response[""]);
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // password_error gets its own message from Setting.String31; every other
                        // non-success code, including the default error, gets Public.String33.
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("");
                        }
                        else if (code == EnumErrorCode.password_error)
                        {
                            parentForm.ExecuteJavascript("" + Setting.String31 + "");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("" + Public.String33 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // As with the settings call, the exception is logged and the page is not
                    // informed.
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }

        #endregion Public 公开方法
    }
}
