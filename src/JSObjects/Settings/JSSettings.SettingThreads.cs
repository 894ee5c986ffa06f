/*
 * Posts JSON from the page to a server endpoint with authentication and reports the outcome back
 * to the page by running a JavaScript function whose name arrives in callback. Each method follows
 * the same path: build the URL from Config.ServerURL, post the deserialized JSON, accept only HTTP
 * 200 with a JSON object whose statusCode maps to EnumErrorCode.success, then switch to the UI
 * thread of the shared parentForm. On success the page gets callback(true, data); otherwise it
 * gets callback(false, 'message').
 */
using System;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 設定畫面相關功能
    /// </summary>
    public partial class JSSettings
    {
        #region 修改密碼
        /// <summary>
        /// 修改密碼
        /// </summary>
        public void ChangePasswordThread(string json, string callback)
        {
            try
            {
                // The path is appended with no separator, so the base URL needs a trailing slash
                // to form a valid address.
                string url = Config.ServerURL + "Service/UpdatePassword";

                // If json is not valid JSON, this throws, and the catch below handles it.
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                // These defaults mean the failure branch runs unless every check below passes.
                bool success = false;
                JObject jData = null;
                string errmsg = null;

                // Any status other than 200 skips parsing and leaves success false.
                bool WebJsonIsReady = hr.StatusCode == System.Net.HttpStatusCode.OK;
                if (WebJsonIsReady)
                {
                    // The as cast yields null when the body is a JSON array or scalar instead of
                    // an object.
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    bool isJdataNull = jData != null;

                    if (isJdataNull == true)
                    {
                        // The statusCode token goes through Check_Int and is cast to the enum, so
                        // only the value equal to EnumErrorCode.success counts as success.
                        EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["statusCode"]);
                        // err is read whether or not the call succeeded, but only the failure
                        // branch uses it.
                        errmsg = CheckData.Check_String(jData["err"]);
                        bool successData = errorCode == EnumErrorCode.success;
                        if (successData)
                        {
                            success = true;
                        }
                    }
                }

                // The lambda captures success, jData and errmsg, so all parsing is finished before
                // ExecuteJavascript runs on the UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        //修改密碼成功...
                        parentForm.ExecuteJavascript(callback + "(" + "true" + "," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "" + ")");
                    }
                    else if (string.Compare(errmsg, "Server Error") == 0)
                    {
                        //顯示具體的伺服器錯誤訊息Debug用
                        parentForm.ExecuteJavascript(callback + "(" + "false" + ",'" + errmsg + "'" + ")");
                    }
                    else
                    {
                        //修改密碼失敗...
                        parentForm.ExecuteJavascript(callback + "(" + "false" + ",'" + Res.Setting.String52 + "'" + ")");
                    }
                });
            }
            catch (Exception ex)
            {
                // When an exception is caught, it is only logged under the method tag, and no
                // callback is executed.
                LogHelper.Log("[ChangePasswordThread]" + ex.ToString());
            }
        }
        #endregion

        #region 關於Mi信雲端版
        /// <summary>
        /// 關於Mi信雲端版
        /// </summary>
        public void AboutKeepThread(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "Service/GetVersionInfo";

                // Same flow as the password change, but it reads no err field.
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;

                bool WebJsonIsReady = hr.StatusCode == System.Net.HttpStatusCode.OK;
                if (WebJsonIsReady)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    bool isJdataNull = jData != null;

                    if (isJdataNull == true)
                    {
                        EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["statusCode"]);
                        bool successData = errorCode == EnumErrorCode.success;
                        if (successData)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        parentForm.ExecuteJavascript(callback + "(" + "true" + "," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "" + ")");
                    }
                    else
                    {
                        // Every failure path sends the same String52 text.
                        parentForm.ExecuteJavascript(callback + "(" + "false" + ",'" + Res.Setting.String52 + "'" + ")");
                    }
                });
            }
            catch (Exception ex)
            {
                // As above, an exception is logged and the page callback is not called.
                LogHelper.Log("[AboutKeepThread]" + ex.ToString());
            }
        }
        #endregion

        #region 設定請求
        /// <summary>
        /// 設定請求
        /// </summary>
        public void SettingRequestThread(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "Service/SettingRequest";

                // The request body is the page's JSON, passed through unchanged after parsing.
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;

                bool WebJsonIsReady = hr.StatusCode == System.Net.HttpStatusCode.OK;
                if (WebJsonIsReady)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    bool isJdataNull = jData != null;

                    if (isJdataNull == true)
                    {
                        EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["statusCode"]);
                        bool successData = errorCode == EnumErrorCode.success;
                        if (successData)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // On success, the data token is serialized compactly and passed as the
                        // second argument.
                        parentForm.ExecuteJavascript(callback + "(" + "true" + "," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "" + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "(" + "false" + ",'" + Res.Setting.String52 + "'" + ")");
                    }
                });
            }
            catch (Exception ex)
            {
                // As above, an exception is logged and the page callback is not called.
                LogHelper.Log("[SettingRequestThread]" + ex.ToString());
            }
        }
        #endregion
    }
}
