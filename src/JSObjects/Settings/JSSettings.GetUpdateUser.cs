/*
 * Exposes two user-settings calls to the embedded browser page, Get_User and Update_User, which
 * forward a JSON request to the server and answer through a named JavaScript callback. Each call
 * runs the HTTP post on a new thread so the caller returns at once. The reply is checked, and then
 * execution moves to the UI thread to run the callback as callback(code, text, codeString).
 * Success passes 0 with the reply's uData, and any other outcome passes -100 with a resource
 * string. The two methods share the same steps and differ only in endpoint path and log prefix.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void Get_User(string callback, string json)
        {
            // A new thread is created per call, so concurrent calls each post independently and
            // their callbacks may arrive in any order.
            var t = new System.Threading.Thread(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/Get_User";
                    // The incoming json string is deserialized before posting, so malformed input
                    // throws here and ends in the catch block.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool ifError = false;
                    bool ifJsonOk = false;
                    JObject jData = null;
                    EnumErrorCode errorCode = EnumErrorCode.fail;

                    // ifError becomes true only when the status is OK, the body parses to a
                    // JObject, and its errorCode maps to success. A non-OK status, a non-object
                    // body or any other code leaves it false.
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        ifJsonOk = jData != null;
                        if (ifJsonOk)
                        {
                            errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            ifError = errorCode == EnumErrorCode.success;
                        }
                    }
                    else
                    {
                        ifError = false;
                    }

                    // ExecuteJavascript is called from the UI thread through this CefSharp helper
                    // rather than from the worker thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (ifError)
                        {
                            // Backslashes are doubled before quotes are escaped so the quote
                            // escapes are not doubled again. For example, it's becomes it\'s, and
                            // a\b becomes a\\b. This lets the JSON sit inside a single-quoted
                            // JavaScript string.
                            string uData = JsonConvert.SerializeObject(jData["uData"], Formatting.None).Replace("\\", "\\\\").Replace("'", "\\'");
                            parentForm.ExecuteJavascript(callback + "(0" + ",'" + uData + "','" + "0" + "')");
                        }
                        else
                        {
                            // The failure callback mirrors the success shape, with -100 as both
                            // the numeric and the string code.
                            parentForm.ExecuteJavascript(callback + "(-100" + ",'" + Res.Setting.String52 + "','" + "-100" + "')");
                        }

                    });
                }
                catch (Exception ex)
                {
                    // When an exception is thrown, only a log entry is written and the JavaScript
                    // callback is never invoked.
                    LogHelper.Log("JSSettings.Get_User:" + ex.ToString());
                }
            });

            // The method returns before the request finishes, and its result reaches the page only
            // through the callback.
            t.Start();
            return;
        }

        /// <summary>
        /// Follows the same path as Get_User against the Update_User endpoint, with the same
        /// success test and callback format.
        /// </summary>
        public void Update_User(string callback, string json)
        {
            var t = new System.Threading.Thread(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/Update_User";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool ifError = false;
                    bool ifJsonOk = false;
                    JObject jData = null;
                    EnumErrorCode errorCode = EnumErrorCode.fail;

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        ifJsonOk = jData != null;
                        if (ifJsonOk)
                        {
                            errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            ifError = errorCode == EnumErrorCode.success;
                        }
                    }
                    else
                    {
                        ifError = false;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (ifError)
                        {
                            string uData = JsonConvert.SerializeObject(jData["uData"], Formatting.None).Replace("\\", "\\\\").Replace("'", "\\'");
                            parentForm.ExecuteJavascript(callback + "(0" + ",'" + uData + "','" + "0" + "')");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(-100" + ",'" + Res.Setting.String52 + "','" + "-100" + "')");
                        }

                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.Update_User:" + ex.ToString());
                }
            });

            t.Start();
            return;
        }
    }
}
