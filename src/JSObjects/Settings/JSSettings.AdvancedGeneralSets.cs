/*
 * Saves settings by posting JSON from the page to the server's settings-save endpoint with
 * authentication, then reports the outcome back to the page. Each method parses the reply as a
 * JSON object, reads its "code" field as an EnumErrorCode and, on the form's UI thread, runs
 * script on the parent form. saveAdvancedSets works on the caller's thread and returns data
 * through a CefSharp IJavascriptCallback. saveGeneralSets and saveKeyEvents run on a Task.Run
 * thread and call a page function named by their callback string.
 */
#region using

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
using System.Threading.Tasks;

#endregion

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 保存隐私设置
        /// </summary>
        public void saveAdvancedSets(object json, IJavascriptCallback callback)
        {
            try
            {
                // The JSON text is parsed here, so malformed input throws and goes to the catch
                // block.
                string url = Config.ServerURL + "/api/settings/save";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json.ToString()));
                JObject jData = null;
                // Starts as failure, so every path that yields no JSON object reports failure.
                EnumErrorCode code = EnumErrorCode.failure;

                // A non-OK status, or a null body, leaves jData null and code at failure.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (result.Html != null)
                    {
                        // "as JObject" makes a reply that is valid JSON but not an object null
                        // too. For example, "[1]" parses to a JArray and the cast gives null.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                }
                else
                {
                    jData = null;
                }

                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                }

                // ExecuteJavascript and the callback are called only on the form's UI thread. This
                // helper marshals there if the current thread is another one.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("('{ \"msg\":\"" + Public.String34 + "\"}');");
                        // The "data" field is sent to the callback as compact JSON text, together
                        // with the numeric result code.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None), code);
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("(' { \"msg\":\"" + Setting.String1 + "\"}');");
                    }
                });
            }
            catch (Exception e)
            {
                // On any exception, the error is only logged. Neither the script nor the callback
                // runs, so the page gets no reply.
                LogHelper.Log("saveAdvancedSets: " + e.ToString());
            }
        }

        /// <summary>
        /// 保存常规设置
        /// </summary>
        public void saveGeneralSets(string json, string callback)
        {
            // The HTTP call runs on a thread-pool thread, so this method returns before the save
            // finishes.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/settings/save";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    JObject jData = null;
                    // Stays false unless the reply is an object whose code equals success.
                    bool success = false;

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    else
                    {
                        jData = null;
                    }

                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        success = code == EnumErrorCode.success;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The data is serialized to JSON, then quoted with single quotes as a
                            // JavaScript string literal. For example, data {"a":1} with callback
                            // "cb" becomes cb('{"a":1}');.
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        }
                        else
                        {
                            // The failure message is spliced into a single-quoted JSON string as
                            // raw text.
                            this.parentForm.ExecuteJavascript(callback + "('{ \"msg\":\"" + Setting.String52 + "\"}');");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("saveGeneralSets: " + e.ToString());
                }
            });
        }

        /// <summary>
        /// 保存快捷键设置
        /// </summary>
        public void saveKeyEvents(string json, string callback)
        {
            // This follows the same flow as saveGeneralSets. The only difference is which resource
            // message is sent on failure.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/settings/save";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    JObject jData = null;
                    bool success = false;

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    else
                    {
                        jData = null;
                    }

                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        success = code == EnumErrorCode.success;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(callback + "('{ \"msg\":\"" + Public.String34 + "\"}');");
                        }
                    });
                }
                catch (Exception e)
                {
                    // Errors are logged under this method's name, and the page function is not
                    // called.
                    LogHelper.Log("saveKeyEvents: " + e.ToString());
                }
            });
        }
    }
}
