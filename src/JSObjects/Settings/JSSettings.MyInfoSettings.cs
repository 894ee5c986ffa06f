/*
 * Sends settings JSON from the embedded browser page to the server on a background thread, then
 * reports the result back to the page on the UI thread. Each method parses the JSON and posts it
 * with authentication. The save counts as successful only when the HTTP status is OK and the
 * response's errorCode maps to EnumErrorCode.success. On success it calls the named JavaScript
 * callback with the response's data member; otherwise it shows an alert with Setting.String52. The
 * two methods differ in endpoint path and in whether the state field is sent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Res;
using LandaTix.Forms;
using LandaTix.Code.Enums;

using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="json">设置</param>
        /// <param name="callback">回调</param>
        public void saveSettings(string json, string callback)
        {
            // The work runs through CallActionOnThread so the HTTP call does not block the caller,
            // which is why results must come back through parentForm rather than a return value.
            new Action(() =>
            {
                try
                {
                    string url = Config.ServerURL + @"/api/updateMyInfo.ashx";
                    // A null parse result, such as for the JSON literal null, ends the work with
                    // no request, no alert and no callback, while malformed JSON throws and is
                    // only logged.
                    JObject jSource = JsonConvert.DeserializeObject<JObject>(json);
                    if (jSource == null)
                    {
                        return;
                    }
                    // When state is 5 that field is removed before posting, and every other field
                    // is sent unchanged.
                    if (CheckData.Check_Int(jSource["state"]) == 5)
                    {
                        url = Config.ServerURL + @"/api/updateMyInfo.ashx";
                        //不上传state字段
                        jSource.Remove("state");
                    }
                    HttpResult HTML = HttpModule.HttpPost_WithAuth(url, JsonConvert.SerializeObject(jSource));
                    // Any status other than OK counts as failure without the body being read.
                    bool Status = HTML.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    dynamic jData = null;
                    bool success = false;
                    if (Status)
                    {
                        // A body that does not parse to a JSON object leaves success false, so the
                        // page sees the alert.
                        jData = JsonConvert.DeserializeObject(HTML.Html) as JObject;
                        if (jData != null)
                        {
                            // The numeric errorCode is cast to the enum, and only the success
                            // member counts as success.
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            success = errorCode == EnumErrorCode.success ? true : false;
                        }
                    }
                    else
                    {
                        success = false;
                        jData = null;
                    }
                    // ExecuteJavascript has to run on the UI thread, so the outcome is marshalled
                    // back there, with success and jData captured from the worker thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The data member is serialized compactly and passed as the only
                            // argument, so a callback named onSaved with data {"a":1} runs
                            // onSaved({"a":1}).
                            this.parentForm.ExecuteJavascript(callback + @"(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + @")");
                        }
                        else
                        {
                            // On failure a fixed alert is shown and the callback is never called.
                            this.parentForm.ExecuteJavascript(@"alert('" + Setting.String52 + @"')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("FormSettings.cs saveSettings" + ex.ToString());
                }
            }).CallActionOnThread();
        }

        /// <summary>
        /// 保存设置（新）
        /// </summary>
        /// <param name="json">设置</param>
        /// <param name="callback">回调</param>
        public void saveSettings2(string json, string callback)
        {
            new Action(() =>
            {
                try
                {
                    string url = Config.ServerURL + @"/tset/updateMyInfo.ashx";
                    JObject jSource = JsonConvert.DeserializeObject<JObject>(json);
                    if (jSource == null)
                    {
                        return;
                    }
                    // Unlike saveSettings, the state field stays in the posted body whatever its
                    // value.
                    if (CheckData.Check_Int(jSource["state"]) == 5)
                    {
                        url = Config.ServerURL + @"/tset/updateMyInfo.ashx";
                    }

                    HttpResult HTML = HttpModule.HttpPost_WithAuth(url, JsonConvert.SerializeObject(jSource));
                    bool Status = HTML.StatusCode == System.Net.HttpStatusCode.OK ? true : false;
                    dynamic jData = null;
                    bool success = false;
                    if (Status)
                    {
                        jData = JsonConvert.DeserializeObject(HTML.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            success = errorCode == EnumErrorCode.success ? true : false;
                        }
                    }
                    this.parentForm.InvokeOnUiThreadIfRequired(() => {
                        if (success)
                        {
                            this.parentForm.ExecuteJavascript(callback + @"(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + @")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(@"alert('" + Setting.String52 + @"')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // The method name in the log text tells the two save paths apart.
                    LogHelper.Log("FormSettings.cs saveSettings2" + ex.ToString());
                }
            }).CallActionOnThread();
        }
    }
}
