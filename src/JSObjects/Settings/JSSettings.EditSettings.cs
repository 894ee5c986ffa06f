/*
 * Both overloads send a settings-edit JSON request to the server's settings_edit endpoint on a
 * thread-pool task. Success requires an OK status and an ErrNumber equal to EnumErrorCode.success
 * in the parsed reply. Then, on the UI thread, either the named JavaScript callback is called with
 * the encoded result or Setting.String1 is run as script. Only the first overload copies Page and
 * Size from the request into the returned data.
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
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Returns at once because all work runs on a task, so callers cannot await it or see its
        /// failures.
        /// </summary>
        public void EditSettings(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jRequest = JsonConvert.DeserializeObject<JObject>(json);

                    // JSON text of null ends the task quietly, with no script run at all.
                    if (jRequest == null)
                    {
                        return;
                    }

                    // Page and Size are read here so they can be echoed into the callback payload
                    // below.
                    int page = CheckData.Check_Int(jRequest["Page"]);
                    int size = CheckData.Check_Int(jRequest["Size"]);

                    string url = Config.ServerURL + "/settings_edit";

                    // The raw json is parsed again for the body rather than sending jRequest, so
                    // the server gets the caller's JSON as given.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject jData = null;

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Because of `as JObject`, a reply that parses to an array or plain value
                        // leaves jData null and counts as failure instead of throwing.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    if (jData != null)
                    {
                        // Only EnumErrorCode.success sets success; any other code, like a non-OK
                        // status, leads to the same failure script.
                        EnumErrorCode errNumber = (EnumErrorCode)CheckData.Check_Int(jData["ErrNumber"]);

                        if (errNumber == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            jData[""]["Page"] = page;
                            jData[""]["Size"] = size;

                            // JavaScriptStringEncode escapes quotes and backslashes so the
                            // serialized JSON fits inside the single-quoted argument; the callback
                            // receives a string, not an object.
                            parentForm.ExecuteJavascript(callback + "('" +
                                HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(jData[""], Formatting.None)) + "')");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("" + Setting.String1 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // The exception is only logged, so the page gets neither the callback nor the
                    // failure script.
                    LogHelper.Log("EditSettings():" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Same flow as the overload above, except Page and Size are not echoed back.
        /// </summary>
        public void EditSettings(CefSharp.WinForms.ChromiumWebBrowser browser, string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jRequest = JsonConvert.DeserializeObject<JObject>(json);

                    if (jRequest == null)
                    {
                        return;
                    }

                    string url = Config.ServerURL + "/settings_edit";

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject jData = null;

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    if (jData != null)
                    {
                        EnumErrorCode errNumber = (EnumErrorCode)CheckData.Check_Int(jData["ErrNumber"]);

                        if (errNumber == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "('" +
                                HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(jData[""], Formatting.None)) + "')");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("" + Setting.String1 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("EditSettings():" + ex.ToString());
                }
            });
        }

    }
}
