/*
 * Validates and saves a batch of system settings sent from the page's JavaScript, on a background
 * task. It parses a JSON array of setid/setval objects and tests each URL in the default web
 * search engine setting with RequestCommon.TestPageURL, stopping at the first failure. If every
 * check passes, the whole array goes to SaveSystemSettings, and the server's reply code picks a
 * success message or an alert. Otherwise only an alert with the error text is shown. Page updates
 * run on parentForm's UI thread, and exceptions are logged instead of reported to the page.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using System.Net;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="jsarray"></param>
        /// <param name="callback"></param>
        public void SaveSettings(string jsarray, IJavascriptCallback callback)
        {
            // Runs off the calling thread, so the method returns before validation or saving
            // finishes; results reach the page only through the UI-thread blocks below.
            Task.Run(() =>
            {
                try
                {
                    JArray ja = JsonConvert.DeserializeObject<JArray>(jsarray);

                    // A JSON "null" payload deserializes to null; the method then ends silently
                    // and the callback is never invoked.
                    if (ja == null)
                    {
                        return;
                    }

                    string setid = string.Empty;
                    string setval = string.Empty;
                    string err = string.Empty;

                    bool tosave = true;

                    string _errmsg_setval = Res.Setting.String2;

                    foreach (JObject jo in ja)
                    {
                        setid = CheckData.Check_String(jo["setid"]);
                        setval = CheckData.Check_String(jo["setval"]);

                        // Only this setting is validated; its value must itself be a JSON array of
                        // objects with a "url" field.
                        if (string.Compare(setid, "DEFAULT_WEB_SEARCH_ENGINE") == 0 && !string.IsNullOrEmpty(setval))
                        {
#region|搜索设置|
                            JArray ja_val = JsonConvert.DeserializeObject<JArray>(setval);

                            foreach (JObject jo_val in ja_val)
                            {
                                // One unreachable or invalid URL is enough to reject the whole
                                // batch, not just this setting.
                                if (!RequestCommon.TestPageURL(CheckData.Check_String(jo_val["url"]), null))
                                {
                                    err = Res.Public.String50;
                                }

                                if (!string.IsNullOrEmpty(err))
                                {
                                    tosave = false;
                                    break;
                                }
                            }
#endregion
                        }

                        // Propagates the inner break, since breaking the inner loop alone would
                        // not stop the outer one.
                        if (!string.IsNullOrEmpty(err))
                        {
                            tosave = false;
                            break;
                        }
                    }

                    if (tosave)//验证通过
                    {
                        HttpResult httpresult = SaveSystemSettings(ja.ToObject<List<dynamic>>());
                        JObject jo_result = null;

                        // Stays error unless the HTTP status is OK and the body parses to a JSON
                        // object, so a network failure or non-object body counts as a failed save.
                        EnumErrorCode code = EnumErrorCode.error;

                        if(httpresult.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            jo_result = JsonConvert.DeserializeObject(httpresult.Html) as JObject;

                            if(jo_result != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(jo_result["code"]);
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code == EnumErrorCode.success)
                            {
                                (parentForm as FSettings).ExecuteJavascript($"layer.msg('{Res.Public.String48}')");
                            }
                            else
                            {
                                (parentForm as FSettings).ExecuteJavascript($"layer.alert('{Res.Setting.String52}')");
                            }

                            // The callback receives the original input string whether or not the
                            // server reported success.
                            callback.ExecuteAsync(jsarray);
                        });
                    }
                    else
                    {
                        // On validation failure nothing is saved and the callback is not invoked.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            (parentForm as FSettings).ExecuteJavascript($"layer.alert('{err}')");
                        });
                    }
                }
                catch (Exception ex)
                {
                    // The page gets no message here, and the callback is not invoked.
                    LogHelper.Log($"保存设置信息出错：{ex.ToString()}");
                }
            });
        }
    }
}
