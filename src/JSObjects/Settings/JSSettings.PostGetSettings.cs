/*
 * Moves settings between the server and the embedded page. PostSettings and GetSettings each make
 * an authenticated POST and read the numeric code field of the JSON reply to decide success. They
 * then run page script on the parent form's UI thread to report the result. ReturnToCallback
 * instead answers a JavaScript callback directly with the reply's data portion.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using LandaTix.Code.Common;
using System.Windows.Forms;
using LandaTix.Code.Net;
using System.Net;
using LandaTix.Res;
using Mi.UI;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// Settings设置Js提供的相关方法
    /// </summary>
    public partial class JSSettings
    {
        private const string ResponseCodeKey = "";
        private const string ResponseDataKey = "";
        private const string ErrorScriptStart = "";
        private const string ErrorScriptEnd = "";
        private const string PostSettingsPath = "";
        private const string PostSettingsSuccessScript = "";
        private const string PostSettingsErrorLog = "";
        private const string GetSettingsPath = "";
        private const string GetSettingsScriptWithoutParam = "";
        private const string GetSettingsScriptWithParam = "";
        private const string ScriptArgumentStart = "";
        private const string ScriptArgumentEnd = "";
        private const string GetSettingsErrorLog = "";

        /// <summary>
        /// 将数据返回给Js回调，失败时显示错误信息
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="success"></param>
        /// <param name="jData"></param>
        private void ReturnToCallback(IJavascriptCallback callback, bool success, JObject jData)
        {
            if (success)
            {
                // Only the data field of the reply is serialized, as compact JSON, so callers must
                // pass a non-null jData whenever success is true.
                callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ResponseDataKey], Formatting.None));
            }
            else
            {
                // On failure the callback is never invoked; the error is shown through page script
                // instead.
                parentForm.ExecuteJavascript(ErrorScriptStart + Setting.String1 + ErrorScriptEnd);
            }
        }

        /// <summary>
        /// 提交设置到服务器
        /// </summary>
        /// <param name="param"></param>
        private void PostSettings(string param)
        {
            try
            {
                string url = Config.ServerURL + PostSettingsPath;
                // The incoming string is parsed before posting, so invalid JSON throws here and
                // ends in the catch block without any page message.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starting from error means a non-OK status or a reply that is not a JSON object
                // is treated as failure.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // Check_Int turns the code field into an int before the cast; only a value
                        // equal to EnumErrorCode.success counts as success.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResponseCodeKey]);
                    }
                }
                // The HTTP call above runs on the calling thread, but page script must run on the
                // UI thread, so the result is marshalled over here.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript(PostSettingsSuccessScript);
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ErrorScriptStart + Setting.String52 + ErrorScriptEnd);
                    }
                });
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Log(PostSettingsErrorLog + ex.ToString());
            }
        }

        /// <summary>
        /// 从服务器获取设置
        /// </summary>
        /// <param name="param"></param>
        private void GetSettings(string param)
        {
            // Any exception is only logged by the catch below, so the page gets neither a success
            // nor an error script in that case.
            try
            {
                string url = Config.ServerURL + GetSettingsPath;
                // No body is sent; param never reaches the server.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, null);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResponseCodeKey]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // param only picks which script receives the data, for example null or ""
                        // selects GetSettingsScriptWithoutParam.
                        string script = string.IsNullOrEmpty(param) ? GetSettingsScriptWithoutParam : GetSettingsScriptWithParam;
                        // The serialized data is placed between the argument delimiters, so the
                        // page script receives the settings as its argument.
                        parentForm.ExecuteJavascript(script + ScriptArgumentStart + JsonConvert.SerializeObject(jData[ResponseDataKey], Formatting.None) + ScriptArgumentEnd);
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ErrorScriptStart + Setting.String1 + ErrorScriptEnd);
                    }
                });
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Log(GetSettingsErrorLog + ex.ToString());
            }
        }
    }
}
