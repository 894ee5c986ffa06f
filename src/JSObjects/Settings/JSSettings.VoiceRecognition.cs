/*
 * Bridges page script calls to the server's settings endpoints. Each method posts the caller's
 * JSON with authorization and counts the call as successful only when the HTTP status is OK and
 * the reply's code equals success. It then switches to the UI thread and calls either the named
 * script callback with the reply's data or resultErrorByStatusCode with a localized message.
 * Exceptions raised before that switch are logged, and no script is run.
 */
using System;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 获取声音识别状态

        /// <summary>
        /// 获取声音识别状态
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetSettingOp(string json, string callback)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                // A JSON literal null yields no object, so the method returns without calling back
                // and the page gets no answer.
                if (jo == null)
                    return;

                // Page and size are read from the request before posting so they can be echoed
                // back into the reply.
                int page = CheckData.Check_Int(jo[Strings.page]);
                int size = CheckData.Check_Int(jo[Strings.size]);

                JObject jData = null;
                bool success = false;

                string url = Config.ServerURL + Strings.getsettingop;
                // The request JSON is posted unchanged, page and size included.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Strings.code]);

                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                // Script execution is marshalled to the UI thread, and the lambda captures success
                // and jData.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Expects the reply's data to be a JSON object; for a request
                        // {"page":2,"size":20}, the callback receives data with page 2 and size 20
                        // set.
                        jData[Strings.data][Strings.page] = page;
                        jData[Strings.data][Strings.size] = size;
                        // The callback name is inserted verbatim as the function to call, with the
                        // serialized data as its single argument.
                        parentForm.ExecuteJavascript($"" + callback + "(" + JsonConvert.SerializeObject(jData[Strings.data]) + ");");
                    }
                    else
                    {
                        // Serializing the message turns it into a quoted script string literal.
                        parentForm.ExecuteJavascript($"resultErrorByStatusCode(" + JsonConvert.SerializeObject(Setting.String1) + ");");
                    }
                });

            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject.GetSettingOpAsync 获取声音识别状态, 异常: " + ex.ToString());
            }
        }

        #endregion

        #region 关闭自动语音识别其他人消息

        /// <summary>
        /// 关闭自动语音识别其他人消息
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void UpdateSettingOp(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + Strings.updatesettingop;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;

                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Strings.code]);

                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Data is forwarded unchanged; if the reply has no data field, the
                        // callback receives null.
                        parentForm.ExecuteJavascript($"" + callback + "(" + JsonConvert.SerializeObject(jData[Strings.data]) + ");");
                    }
                    else
                    {
                        // The failure path reports a different localized message than GetSettingOp
                        // does.
                        parentForm.ExecuteJavascript($"resultErrorByStatusCode(" + JsonConvert.SerializeObject(Setting.String52) + ");");
                    }
                });

            }
            catch (Exception ex)
            {
                LogHelper.Log("JSObject.UpdateSettingOp 设置, 异常: " + ex.ToString());
            }
        }

        #endregion

    }
}
