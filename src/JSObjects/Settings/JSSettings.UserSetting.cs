/*
 * Lets the hosted page load and save the user's settings through the server. Each method runs an
 * authorised POST on a worker task and passes the page's JSON through as the request body. Success
 * needs both HTTP 200 and an errcode equal to success. The result is then handed back on the UI
 * thread by running the callback named by the page, with status 0 and the data, or status 1 and a
 * fixed message. If an exception is thrown first, it is only logged and no callback runs.
 */
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 绑定

        /// <summary>
        /// 获取用户设置
        /// </summary>
        /// <param name="json">请求参数json</param>
        /// <param name="callback">回调函数名</param>
        public void getUserSetting(string json, string callback)
        {
            // The bridge call returns at once; the blocking HTTP request and the reply to the page
            // happen later on a pool thread.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + UrlPath.User.Url.Get_UserSetting;
                    // The page's JSON text is parsed first so the HTTP helper gets an object, not
                    // a string; malformed JSON throws here and ends in the catch.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as JObject" cast gives null when the body is an array or a scalar,
                        // so such a reply counts as a failure.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                            if (errcode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // Script can only be run against the browser from the UI thread, so both
                    // outcomes are marshalled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The payload is serialised twice: once to compact JSON, then wrapped
                            // as a single-quoted JS string literal. For example {"a":1} yields
                            // callback(0,'{"a":1}'), so the page receives text to parse, not an
                            // object.
                            parentForm.ExecuteJavascript(callback + "(0," + JsonConvert.ToString(JsonConvert.SerializeObject(jData["jData"], Formatting.None), '\'') + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(1,'" + Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Reaching here means the page's callback is never invoked.
                    LogHelper.Log("getUserSetting:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 保存用户设置
        /// </summary>
        /// <param name="json">设置信息json</param>
        /// <param name="callback">回调函数名</param>
        public void saveUserSetting(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + UrlPath.User.Url.Upd_UserSetting;
                    // Same flow as getUserSetting; only the endpoint differs, and the reply is
                    // returned to the page in the same way.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                            if (errcode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "(0," + JsonConvert.ToString(JsonConvert.SerializeObject(jData["jData"], Formatting.None), '\'') + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(1,'" + Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // As in getUserSetting, a failure here leaves the page's callback uncalled.
                    LogHelper.Log("saveUserSetting:" + ex.ToString());
                }
            });
        }

        #endregion
    }
}
