/*
 * Sends user profile changes, logout and title changes to the server with an authenticated POST
 * and reports the outcome to the browser page on the UI thread. Each method builds its URL from
 * Config.ServerURL, posts the JSON in param, and reads the "cd" field of a JSON reply as an
 * EnumErrorCode. On success, ChangeProfile shows the reply's "data" in a message, while Logout and
 * ChangeTitle run the page's callback. On failure each shows an error message, and an exception is
 * only logged.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using
    LandaTix.Forms
    ;
using
    LandaTix.Res
    ;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 用户资料
        /// </summary>
        /// <param name="param"></param>
        public void ChangeProfile(string param)
        {
            // If the request or parsing throws, the exception is logged here and the page gets
            // neither a message nor a callback.
            try
            {
                var url = Config.ServerURL + "/WebService/User/Profile_modify.aspx";
                // JObject.Parse accepts only a JSON object, so any other param goes to the catch.
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                // Starts as error, so a non-OK status or a reply without an object leads to the
                // error message.
                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)jData["cd"].Check_Int();
                    }
                }
                // The script calls run on the UI thread, and the lambda captures code and jData
                // from this thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The compact JSON of "data" is escaped by JsonConvert.ToString into a
                        // single-quoted JS string literal, so {"a":1} becomes '{"a":1}' and quotes
                        // inside it cannot end the literal.
                        parentForm.ExecuteJavascript(
                            "chatClient.showMsg(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ",'','ok');");
                    }
                    else
                    {
                        // The message text is placed between single quotes as it is, with no
                        // escaping.
                        parentForm.ExecuteJavascript("chatClient.showMsg('" + Setting.String1 +
                                                     "','','error');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String2 + ex.ToString());
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void Logout(string param, IJavascriptCallback jscb)
        {
            try
            {
                var url = Config.ServerURL + "/WebService/User/Logout.aspx";
                // DeserializeObject accepts any JSON value here, not only an object as in
                // ChangeProfile.
                var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A reply that is an array or a plain value becomes null through "as", which
                    // leaves code at error, while malformed JSON still throws.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)jData["cd"].Check_Int();
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback is run with no arguments, so the page decides what happens
                        // after logout.
                        jscb.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("chatClient.showMsg('" + Setting.String52 +
                                                     "','','error');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String53 + ex.ToString());
            }
        }

        /// <summary>
        /// 修改标题
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void ChangeTitle(string param, IJavascriptCallback jscb)
        {
            try
            {
                var url = Config.ServerURL + "/WebService/User/Info_ChangeTitle.aspx";
                // Follows the same request and code check as Logout, only against the title
                // endpoint.
                var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)jData["cd"].Check_Int();
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    //修改标题
                    if (code == EnumErrorCode.success)
                    {
                        // The page's callback runs only when the server returns the success code.
                        jscb.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("chatClient.showMsg('" + Setting.String1 +
                                                     "','','error');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String69 + ex.ToString());
            }
        }
    }
}
