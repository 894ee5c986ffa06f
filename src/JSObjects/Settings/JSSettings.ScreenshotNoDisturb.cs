/*
 * Bridges three settings requests from page script to the server: each method queues a background
 * task, posts the caller's JSON to a settings endpoint with authentication, and reads the reply's
 * code field to decide success. Results go back to the page by running script on parentForm, after
 * switching onto the UI thread. The version query hands the whole reply to its callback whatever
 * the outcome. The two save methods pass only the reply's data member on success, show an alert
 * otherwise, and log any exception.
 */
using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 基础模块：设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetVersionInfo(string json, string callback)
        {
            // Work runs on a pool thread, so the caller returns at once and the reply reaches the
            // page only through the callback script.
            Task.Factory.StartNew(() =>
            {
                string url = Config.ServerURL + "/api/settings/getVersionInfo";
                // The JSON string is parsed into a generic object before posting, so malformed
                // input throws here, inside the task.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                // Any status other than OK leaves jData null, and the callback then receives the
                // literal null.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The as-cast yields null when the body parses to an array or a bare value
                    // rather than an object.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // Check_Int reads the code token as an integer, which is compared against
                        // the success member of EnumErrorCode.
                        var code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        success = code == EnumErrorCode.success;
                    }
                    else
                    {
                        success = false;
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() => 
                {
                    // The callback is wrapped in parentheses so that an inline function expression
                    // can be invoked. For example, callback "function(r){...}" with reply {"a":1}
                    // becomes "(function(r){...})({"a":1});".
                    parentForm.ExecuteJavascript("(" + callback + ")(" + JsonConvert.SerializeObject(jData, Formatting.None) + ");");
                });
            });
        }
        /// <summary>
        /// 保存消息免打扰设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SaveMsgNoDisturb(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/settings/SaveMsgNoDisturb";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;//接口是否调用成功
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            var code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            success = code == EnumErrorCode.success;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Unlike the version query, the callback is appended without
                            // parentheses, so it must be a callable name. For example, onSaved
                            // gives onSaved(<data JSON>);.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            // A non-OK status, a body that is not an object, or a non-success code
                            // all end here, showing the Setting.String52 text in an alert.
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures are only logged, with the method name as prefix, and the page gets
                    // neither a callback nor an alert.
                    LogHelper.Log("SaveMsgNoDisturb:" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// 保存截屏设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SaveScreenShotSetting(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Follows the same request, check and reply sequence as SaveMsgNoDisturb,
                    // differing only in endpoint and log prefix.
                    string url = Config.ServerURL + "/api/settings/SaveScreenShotSetting";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;//接口是否调用成功
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            var code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            success = code == EnumErrorCode.success;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SaveScreenShotSetting:" + ex.ToString());
                }
            });
        }
    }
}
