/*
 * Three settings actions each post the page's JSON to a server endpoint and report the result back
 * to the page. Each one follows the same order on a pool thread: build the URL from
 * Config.ServerURL, post with auth, parse the body only when the status is OK, and map its "code"
 * field to EnumErrorCode. It then switches to the form's UI thread to answer, either through the
 * IJavascriptCallback or by running script on parentForm. An exception before the UI step is
 * logged and the page gets no reply.
 */
#region Using

using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

#endregion

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置窗口实例对象
    /// </summary>
    public partial class JSSettings
    {
        #region 开放函数
        /// <summary>
        /// 重新登录
        /// </summary>
        public void Relogin(string json, IJavascriptCallback jscb)
        {
            // HttpPost_WithAuth is a blocking call, so it runs on a pool thread and Relogin
            // returns at once.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/_User/ReLogin.asmx/Relogin";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    // Starts as error, so a non-OK status or a reply that is not a JSON object
                    // both count as failure.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    bool succ = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (succ)
                    {
                        // The `as` cast yields null for a JSON array or plain value, and code then
                        // stays at error.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);

                    // The form and the callback are only touched on the UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        bool success = code == EnumErrorCode.success;
                        if (!success)
                        {
                            // On failure the callback receives the server's "msg", or an empty
                            // string when no JSON object came back. On success jscb is never
                            // called.
                            jscb.ExecuteAsync(jData == null ? "" : jData["msg"].ToString());
                            return;
                        }

                        // Success is reported through the page's "ChangePassword" callback with
                        // the String51 text inside a double-quoted script literal.
                        parentForm.ExecuteJavascript("jsSettingForm && jsSettingForm.Callback(\"ChangePassword\", true, \"" + LandaTix.Res.Setting.String51 + "\");");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("重新登录出错：" + ex);
                }
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public void ChangePassword(string json, IJavascriptCallback jscb)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/_User/ReLogin.asmx/ChangePwd";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    EnumErrorCode code = EnumErrorCode.error;
                    bool succ = result.StatusCode == System.Net.HttpStatusCode.OK;
                    JObject jData = null;
                    if (succ)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);

                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        bool success = code == EnumErrorCode.success;
                        // Any result other than success selects String52, including an error
                        // status or a reply that could not be parsed.
                        string html = LandaTix.Res.Setting.String52;
                        if (success)
                        {
                            html = LandaTix.Res.Setting.String51;
                        }

                        // For example, success produces jsSettingForm.Callback("ChangePassword",
                        // true, "<String51 text>"). The leading check skips the call when
                        // jsSettingForm is not defined.
                        parentForm.ExecuteJavascript(string.Format(
                            "jsSettingForm && jsSettingForm.Callback(\"ChangePassword\", {0}, \"{1}\");",
                            success ? "true" : "false", html));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("修改密码出错：" + ex);
                }
            });
        }

        /// <summary>
        /// 查询消息提醒
        /// </summary>
        public void GetPushMessageIsActive(string json, string callback)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/_User/UserInfo.asmx/GetPushMessageIsActive";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    // Stays false unless the status is OK, the reply is a JSON object and its code
                    // equals success.
                    bool success = false;
                    JObject jData = null;
                    bool succ = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (succ)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                                success = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        // With no object reply the literal null is passed. A missing body key also
                        // serializes to null.
                        string body = jData == null ? "null" : JsonConvert.SerializeObject(jData[MiChatMVP.SDK.Config.BODY]);
                        // callback names a page function. For example, callback "onPush", success
                        // and body {"a":1} give onPush(true, {"a":1});.
                        string html = string.Format("{0}({1}, {2});", callback, success ? "true" : "false", body);
                        parentForm.ExecuteJavascript(html);
                    });
                }
                catch (Exception ex)
                {
                    // The failure is only logged, and the page's callback is never invoked.
                    LogHelper.Log("查询消息提醒出错：" + ex);
                }
            });
        }
        #endregion
    }
}
