/*
 * Two methods each take a JSON string, post it with authentication to a server endpoint (one for
 * the local password, one for the signature) and report the outcome by running script in the
 * parent form. Each reads the integer "code" field of the reply, and counts a non-200 status or a
 * body that is not a JSON object as an error. The result is worked out inside a delegate handed to
 * Net.HttpAsync, then the script call is moved onto the form's UI thread.
 */
using System;
using System.Net;

using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Code.JSObjects.Main;
using LandaTix.Code.Enums;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 更新当前用户的密码
        public void UpdateLocalPwd(string param)
        {
            // The work is passed to Net.HttpAsync.AppendAction as a delegate, so everything below
            // runs inside that delegate rather than in this method's body.
            Net.HttpAsync.AppendAction(() =>
            {
                try
                {
                    EnumErrorCode code;
                    string url = Config.ServerURL + "UpdateLocalPwd";
                    // param is parsed into a JSON tree before posting; if it is malformed, this
                    // throws, and the catch below only logs it, so no script runs for that call.
                    Code.Common.HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // The as-cast gives null when the body parses to something other than an
                        // object, such as an array, which is then treated as an error.
                        JObject json = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (json != null)
                        {
                            // The value is cast straight to EnumErrorCode, so any number other
                            // than success leads to the generic tip.
                            code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                        }
                        else
                        {
                            code = EnumErrorCode.error;
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    // code is already fixed when this lambda captures it; script execution is
                    // moved onto the form's UI thread if the current thread is not it.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("updateLocalPwdSuccess()");
                        }
                        else
                        {
                            // The same resource text is shown for every failure, whether from the
                            // HTTP status, the body shape or the server code.
                            parentForm.ExecuteJavascript("showTip('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(string.Concat(Res.SysLog.JSSettings_UpdateLocalPwd_, ex.ToString()));
                }
            });
        }
        #endregion

        #region 更新当前用户的签名信息
        public void UpdateSign(string param)
        {
            Net.HttpAsync.AppendAction(() =>
            {
                try
                {
                    EnumErrorCode code;
                    // Same flow as UpdateLocalPwd, but against UpdateLocalSign, with
                    // updateLocalSignSuccess as the success call and its own log prefix.
                    string url = Config.ServerURL + "UpdateLocalSign";
                    Code.Common.HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject json = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (json != null)
                        {
                           code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                        }
                        else
                        {
                            code = EnumErrorCode.error;
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                    
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("updateLocalSignSuccess()");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showTip('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(string.Concat(Res.SysLog.JSSettings_UpdateSign_, ex.ToString()));
                }
            });
        }
        #endregion
    }

}
