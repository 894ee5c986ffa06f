/*
 * Runs account-setting changes (phone, login, login lock) requested by the settings page's
 * JavaScript. Each method posts the page's JSON to a server endpoint with authentication on a
 * thread-pool task. It reads the numeric retCode from the reply, then switches to the parent
 * form's UI thread to run either Show.Notice with the reply's data or Show.Warning with a
 * localized message. The methods share only parentForm, and none of them returns a value to the
 * page through its callback.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using System;
using System.Net;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置界面的JS后台类，所有设置界面js调用c#函数全部在此进行定义
    /// </summary>
    public partial class JSSettings
    {
        public void SettingChangePhone(string param, IJavascriptCallback callback)
        {
            // Task.Run returns at once, so the script call from the page is not held up by the
            // HTTP round trip.
            Task.Run(() =>
            {
                // These are declared outside the try so that the catch can log the URL and the UI
                // step can read success and jData after a failure.
                string url = "";
                HttpResult result = null;
                bool success = false;
                JObject jData = null;
                try
                {
                    url = Config.ServerURL + @"/api/appsettingapi/SettingChangePhone";
                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // A non-200 status skips parsing, and the user gets the generic warning.
                    success = result.StatusCode == HttpStatusCode.OK;
                    if (success)
                    {
                        jData = JObject.Parse(result.Html);
                        EnumErrorCode code;
                        code = (EnumErrorCode)CheckData.Check_Int(jData["retCode"]);
                        // Only retCode success counts; any other code is reported with the same
                        // generic warning, String52.
                        success = code == EnumErrorCode.success;
                    }
                }
                catch (Exception ex)
                {
                    // An exception here is logged, and the UI step still runs, so the user always
                    // sees the warning.
                    success = false;
                    LogHelper.Log(url + ex.ToString());
                }

                // ExecuteJavascript is called on the form's UI thread, which this hops back to
                // because the work above ran on a pool thread.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (!success)
                    {
                        this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String52 + "');");
                    }
                    else
                    {
                        // The data token is serialized to compact JSON text, then
                        // JsonConvert.ToString wraps it in single quotes and escapes it as a
                        // string literal. For example, {"a":1} becomes '{"a":1}', so Show.Notice
                        // receives a JSON string, not an object.
                        this.parentForm.ExecuteJavascript("Show.Notice(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                    }
                });
            });
        }

        public void SettingChangeLogin(string json, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + @"/api/appsettingapi/SettingChangeLogin";
                    // The reply is parsed with DeserializeObject and "as JObject", so a reply that
                    // is not a JSON object gives null, and the result code stays error.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool isSuccess;
                    isSuccess = result.StatusCode == HttpStatusCode.OK;

                    JObject jData = null;
                    // Starting at error means any non-200 status or non-object reply falls through
                    // to the generic warning String52.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["retCode"]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        #region 一级分类
                        // Three server codes map to their own resource messages; every other code,
                        // including error, gets String52.
                        if (code == EnumErrorCode.success)
                        {
                            this.parentForm.ExecuteJavascript("Show.Notice(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        }
                        else if (code == EnumErrorCode.account_expired)
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String57 + "');");
                        }
                        else if (code == EnumErrorCode.appidandsecret_error)
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String71 + "');");
                        }
                        else if (code == EnumErrorCode.appid_error)
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String72 + "');");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String52 + "');");
                        }
                        #endregion
                    });
                }
                catch (Exception ex)
                {
                    // Here the try also wraps the UI step, so an exception before it is only
                    // logged and the page shows no message.
                    LogHelper.Log("SettingChangeLogin" + ex.ToString());
                }
            });
        }

        public void SettingChangeLoginLock(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + @"/api/appsettingapi/SettingChangeLoginLock";
                    // Unlike the other two methods, this uses JObject.Parse, so a param that is
                    // not a JSON object throws and is only logged below.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    bool isSuccess;
                    isSuccess = result.StatusCode == HttpStatusCode.OK;

                    if (isSuccess)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["retCode"]);
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        #region 一级分类
                        if (code == EnumErrorCode.success)
                        {
                            this.parentForm.ExecuteJavascript("Show.Notice(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        }
                        else if (code == EnumErrorCode.account_expired)
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String57 + "');");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("Show.Warning('" + Res.Setting.String52 + "');");
                        }
                        #endregion
                    });
                }
                catch (Exception ex)
                {
                    // The log prefix matches SettingChangeLogin's, so entries from both methods
                    // carry the same tag.
                    LogHelper.Log("SettingChangeLogin" + ex.ToString());
                }
            });
        }
    }
}
