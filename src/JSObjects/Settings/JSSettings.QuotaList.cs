/*
 * Two bridge methods let page script fetch settings or a paged quota list from the server and
 * receive the result by a named JavaScript callback. Each method parses the request JSON, posts it
 * unchanged with authentication to a URL built from Config.ServerURL and a LanguageHelper text,
 * and checks both the HTTP status and the error code in the reply body. The reply's data member is
 * passed to the callback, or a fixed error script runs instead. Exceptions are logged and nothing
 * is sent back to the page.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetSetting(string json, string callback)
        {
            // All parsing, the HTTP post and the reply run inside this UI-thread delegate, so the
            // post is made on the UI thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;

                    string url = Config.ServerURL + LanguageHelper.GetText(LanguageItem.GetSettingUrl);

                    JObject jo = JsonConvert.DeserializeObject<JObject>(json);

                    // A JSON literal null returns here with neither the callback nor the error
                    // script run, so the page gets no answer.
                    if (jo == null)
                        return;

                    // A setting type of 5 switches to a separate endpoint; any other value, or a
                    // missing one, keeps the default URL.
                    if (CheckData.Check_Int(jo[LanguageHelper.GetText(LanguageItem.SettingType)]) == 5)
                    {
                        url = Config.ServerURL + LanguageHelper.GetText(LanguageItem.GetTypeSettingUrl);
                    }

                    // The raw request is forwarded as-is, so every field the page sent, the type
                    // included, reaches the server.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    bool c_result = false;
                    // Only HTTP 200 counts as a reply; any other status leaves success false and
                    // leads to the error script.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        c_result = true;
                    }

                    if (c_result)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null)
                        {
                            // A 200 reply still fails unless its error-code field maps to
                            // EnumErrorCode.success.
                            var errorcode = (EnumErrorCode)CheckData.Check_Int(jData[LanguageHelper.GetText(LanguageItem.MsgErrorCode)]);
                            bool success_result = errorcode == EnumErrorCode.success;

                            if (success_result)
                            {
                                success = true;
                            }
                        }
                    }
                    else
                    {
                        jData = null;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Success implies jData is a non-null object, so indexing it is safe
                            // here. Example: callback "show" with data {"a":1} runs show({"a":1}).
                            string script = callback + "(" + JsonConvert.SerializeObject(jData[LanguageHelper.GetText(LanguageItem.MsgData)], Formatting.None) + ")";
                            parentForm.ExecuteJavascript(script);
                        }
                        else
                        {
                            // This one script covers a non-200 status, a body that is not a JSON
                            // object, and a non-success error code.
                            parentForm.ExecuteJavascript(LanguageHelper.GetText(LanguageItem.ErrorScriptPrefix) + Setting.String52 + LanguageHelper.GetText(LanguageItem.ErrorScriptSuffix));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Invalid request JSON or any other exception is only logged; the page
                    // receives neither callback nor error script.
                    LogHelper.Log(LanguageHelper.GetText(LanguageItem.LogGetPrivateMessage) + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取用户配额列表
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetQuotaList(string json, string callback)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    int page = 0;
                    int size = 0;
                    JObject jo = JsonConvert.DeserializeObject<JObject>(json);

                    if (jo == null)
                        return;

                    // Page and size are read from the request so they can be echoed back with the
                    // reply data.
                    page = CheckData.Check_Int(jo["page"]);
                    size = CheckData.Check_Int(jo["size"]);

                    string url = Config.ServerURL + LanguageHelper.GetText(LanguageItem.GetQuotaListUrl);
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null)
                        {
                            var errorcode = (EnumErrorCode)CheckData.Check_Int(jData[LanguageHelper.GetText(LanguageItem.MsgErrorCode)]);
                            bool success_result = errorcode == EnumErrorCode.success;

                            if (success_result)
                            {
                                success = true;
                            }
                        }
                    }
                    else
                    {
                        jData = null;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The requested values overwrite any page and size in the server's
                            // data. Example: a request with page 2 and size 20 makes the
                            // callback's object carry "page":2,"size":20.
                            jData[LanguageHelper.GetText(LanguageItem.MsgData)]["page"] = (JToken)page;
                            jData[LanguageHelper.GetText(LanguageItem.MsgData)]["size"] = (JToken)size;
                            string script = callback + "(" + JsonConvert.SerializeObject(jData[LanguageHelper.GetText(LanguageItem.MsgData)], Formatting.None) + ")";
                            parentForm.ExecuteJavascript(script);
                        }
                        else
                        {
                            // The quota list uses Setting.String1 for its error script, not the
                            // String52 used by GetSetting.
                            parentForm.ExecuteJavascript(LanguageHelper.GetText(LanguageItem.ErrorScriptPrefix) + Setting.String1 + LanguageHelper.GetText(LanguageItem.ErrorScriptSuffix));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LanguageHelper.GetText(LanguageItem.LogGetPrivateMessage) + ex.ToString());
                }
            });
        }
    }
}
