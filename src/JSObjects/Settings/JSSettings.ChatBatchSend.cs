/*
 * Three page-callable actions each send data from the page to the server and report the outcome
 * back to the page. Each one POSTs with auth to an endpoint built from Config.ServerURL and reads
 * an integer "code" from the JSON reply. It then switches to the form's UI thread and runs a
 * success callback in the page, or an alert otherwise. Any exception is logged and swallowed, so
 * the page then gets neither a callback nor an alert.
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
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 此类实现了和javascript响应的功能
    /// 因为加强了代码混淆功能，此类无法映射到javascript，必须使用JSObjects.cs进行附加
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 保存聊天管理员设置
        /// </summary>
        /// <param name="param"></param>
        public void SaveChatSettings(string param)
        {
            try
            {
                string url = Config.ServerURL + "save_chat_settings";
                // The raw param string is parsed into a JSON object and sent as the request body;
                // malformed JSON throws here and ends in the catch block below.
                var hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starts as error so that a non-200 status, or a reply that is not a JSON object,
                // falls through to the failure alert.
                EnumErrorCode code = EnumErrorCode.error;
                JObject obj = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    var html = hr.Html;
                    obj = JsonConvert.DeserializeObject(html) as JObject;
                    if (obj != null)
                    {
                        // The integer from Check_Int is cast straight to the enum, so any server
                        // code other than success selects the alert branch.
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }

                // The page script runs on the form's UI thread; the lambda captures the code value
                // resolved above.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("saveChatSettingsSuccess()");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Only the log records the failure; the page is left waiting with no callback.
                LogHelper.Log("FSettings.SaveChatSettings 调用接口异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 批量发送消息
        /// </summary>
        /// <param name="param">消息体</param>
        public void BatchSend(string param)
        {
            try
            {
                string url = Config.ServerURL + "batch_send";
                // Same request-and-parse sequence as SaveChatSettings, sent to the batch_send
                // endpoint.
                var hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject obj = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    var html = hr.Html;
                    obj = JsonConvert.DeserializeObject(html) as JObject;
                    if (obj != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("batchSendSuccess()");
                    }
                    else if (code == EnumErrorCode.batchsend_no_data)
                    {
                        this.parentForm.ExecuteJavascript("alert('" + Public.String47 + "')");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSettings.BatchSend 调用接口异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="jsarray"></param>
        public void  SaveSystemSettings(string jsarray)
        {
            try
            {
                // Expects a JSON array string; if the input is the literal null, this yields null
                // and the method returns silently with no page feedback.
                JArray array = JsonConvert.DeserializeObject<JArray>(jsarray);
                if (array == null)
                {
                    return;
                }
                // Delegates to the overload that takes a list; its response object supplies the
                // StatusCode and Html read below.
                var hr = this.SaveSystemSettings(array.ToObject<List<object>>());
                JObject obj = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    obj = JsonConvert.DeserializeObject((string)hr.Html) as JObject;
                    if (obj != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("saveSystemSettingsSuccess()");
                    }
                    else
                    {
                        // Unlike the other two methods, the failure text here is written inline
                        // rather than taken from a resource string.
                        this.parentForm.ExecuteJavascript("alert('系统出错，请稍后再试！')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSettings.SaveSystemSettings 调用接口异常：" + ex.ToString());
            }
        }
    }
}
