/*
 * Three methods called from JavaScript in a CefSharp browser form post the page's JSON to server
 * setting endpoints on a background task and check the response's error code before returning to
 * the UI thread. On success, the response's data field is serialized and handed back to the page.
 * The first two methods do this by calling a named global function, and Get does it through a
 * JavaScript callback object. On failure, an alert with a message from Setting is shown. If an
 * exception is thrown during the request or parsing, it is logged and the page gets no reply.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using Mi.Common;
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
        /// <summary>
        /// The callback argument is a JavaScript function name that is spliced into the script as
        /// text, so the reply reaches the page as callback(data).
        /// </summary>
        public void SetDingdongSetting(string json, string callback)
        {
            // The blocking HTTP post runs off the calling thread, and its result comes back
            // through the UI-thread invoke below.
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "api/setting/dingdong/set";
                    // The page's JSON text is parsed into a Json.NET object before posting, and
                    // malformed JSON throws into the catch.
                    var r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    var success = false;
                    JObject jData = null;
                    // success stays false for a non-200 status, for a body that isn't a JSON
                    // object, or for an error code other than success, and all three cases lead to
                    // the same alert.
                    if (r.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(r.Html) as JObject;
                        if (jData != null)
                            if (CheckData.Check_Int(jData[JK.ErrorCode]) == (int)EnumErrorCode.success)
                            {
                                success = true;
                            }
                    }

                    // ExecuteJavascript is called on the form from here, after the hop back to the
                    // UI thread; success and jData are captured from the background task.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');");
                            return;
                        }
                        else
                        {
                            // For example, with callback "onSaved" and data {"a":1}, the script
                            // run is onSaved({"a":1}); in the page.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[JK.Data], Formatting.None) + ");");
                            return;
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only failures before the UI hop reach this handler, and in that case the
                    // page receives neither an alert nor a callback.
                    LogHelper.Log("SetDingdongSetting:" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// This follows the same flow as the setter against the get endpoint, but shows a different
        /// alert message on failure.
        /// </summary>
        public void GetDingdongSetting(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "api/setting/dingdong/get";
                    var r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    var success = false;
                    JObject jData = null;
                    if (r.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(r.Html) as JObject;
                        if (jData != null)
                            if (CheckData.Check_Int(jData[JK.ErrorCode]) == (int)EnumErrorCode.success)
                            {
                                success = true;
                            }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                            return;
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[JK.Data], Formatting.None) + ");");
                            return;
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetDingdongSetting:" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// This reads settings from the configured setting path and, unlike the other two methods,
        /// treats a null response as failure and replies through an IJavascriptCallback.
        /// </summary>
        public void Get(string json, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + Config.URL_Get_Setting;
                    var r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    var success = false;
                    JObject jData = null;
                    if (r != null && r.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(r.Html) as JObject;
                        if (jData != null)
                            if (CheckData.Check_Int(jData[JK.ErrorCode]) == (int)EnumErrorCode.success)
                            {
                                success = true;
                            }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');");
                            return;
                        }
                        else
                        {
                            // The data is passed as a JSON string, so the page receives text to
                            // parse rather than an object.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[JK.Data], Formatting.None));
                            return;
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SetDingdongSetting:" + ex.ToString());
                }
            });
        }
    }
}
