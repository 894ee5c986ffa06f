/*
 * Two settings actions that JavaScript can call. Each runs on a background delegate, posts an
 * authenticated request to a server endpoint and treats the reply as successful only on HTTP 200
 * plus a JSON object whose error code is success. It then switches to the UI thread and runs the
 * named JavaScript callback on the settings form. Feedback builds its body from two fields of the
 * incoming JSON, while CheckNewVersion forwards its parameter JSON unchanged. If an exception is
 * thrown before the UI call, it is logged and the callback is never run.
 */
using System;
using System.Net;
using System.Web;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Code.HttpClient;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 用户反馈
        /// </summary>
        public void Feedback(string json, String callback)
        {
            // BeginInvoke runs the lambda on a pool thread, so the JavaScript caller returns
            // before the HTTP round trip ends; nothing waits on the result.
            new Action(() =>
            {
                try
                {
                    ///获取入参
                    JObject jParam = JsonConvert.DeserializeObject<JObject>(json);
                    // The two values are read through Check_String, so the posted object always
                    // has both property names, whatever the incoming JSON holds.
                    String feedbackContent = (String)CheckData.Check_String(jParam[StringKey.FeedbackContent]);
                    String feedbackContact = (String)CheckData.Check_String(jParam[StringKey.FeedbackContact]);
                    var url = Config.ServerURL + StringKey.URL_Feedback;
                    //入参
                    var param = new
                    {
                        feedbackContent,
                        feedbackContact,
                    };
                    var result = HttpModule.HttpPost_WithAuth(url, param);
                    bool success = false;
                    JObject jData = null;
                    // A body that parses to something other than an object, such as an array,
                    // gives null from the cast, and success stays false.
                    bool ok = result.StatusCode == HttpStatusCode.OK;
                    if (ok)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode eCode = (EnumErrorCode)CheckData.Check_Int(jData[StringKey.ErrorCode]);
                            success = eCode == EnumErrorCode.success;
                        }
                    }
                    // ExecuteJavascript drives the browser control, so it is marshalled to the
                    // form's UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            (parentForm as FSettings)?.ExecuteJavascript(callback + "('" +
                                HttpUtility.JavaScriptStringEncode((String)CheckData.Check_String(jData[StringKey.ErrorMessage])) +
                            "');");
                        }
                        else
                        {
                            (parentForm as FSettings)?.ExecuteJavascript(callback + "('" + Res.Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("Feedback error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 检查新版本
        /// </summary>
        public void CheckNewVersion(string param, String callback)
        {
            new Action(() =>
            {
                try
                {
                    var url = Config.ServerURL + StringKey.URL_GetLastedInfo;
                    //入参
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    bool success = false;
                    JObject jData = null;
                    bool ok = result.StatusCode == HttpStatusCode.OK;
                    if (ok)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode eCode = (EnumErrorCode)CheckData.Check_Int(jData[StringKey.ErrorCode]);
                            success = eCode == EnumErrorCode.success;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            (parentForm as FSettings)?.ExecuteJavascript(callback + "(" +
                                JsonConvert.SerializeObject(jData[StringKey.ErrorMessage], Formatting.None) +
                            ");");
                        }
                        else
                        {
                            (parentForm as FSettings)?.ExecuteJavascript(callback + "('" + Res.Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only the log records the failure, so the page gets no reply.
                    LogHelper.Log("CheckNewVersion error:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
