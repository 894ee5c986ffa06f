/*
 * Both methods back calls from the browser page: each posts the raw `param` string to a server
 * action with authentication, reads an integer code from the JSON reply, and then, via
 * `parentForm`, either runs the page's callback or shows an alert. `userupdate` resolves the
 * callback with no arguments. `selectsupporttld` passes the reply's data field as a JSON string.
 * Any exception is only logged, so the page gets neither a callback nor an alert.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主页面 js对象
    /// </summary>
    public partial class JSMain
    {
        public void userupdate(string param, IJavascriptCallback callback)
        {
            string url = Config.ServerURL + "/userupdate.action";

            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(url, param);
                // Starts as an error so that a non-OK status or a null parse result leads to the
                // alert branch.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    JObject jData = (JObject)JObject.Parse(result.Html);

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResSetting.STR_CODE]);
                    }
                }

                // The result is applied through `parentForm` after the blocking HTTP call, on the
                // UI thread when required.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers request, parse and cast failures; the callback stays unresolved.
                LogHelper.Log("/fail2" + ex.ToString());
            }
        }

        public void selectsupporttld(string param, IJavascriptCallback callback)
        {
            string url = Config.ServerURL + "/selectsupporttld.action";

            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(url, param);
                EnumErrorCode code = EnumErrorCode.error;
                // This is declared outside the status check so the lambda can read its data field.
                // It is non-null whenever `code` becomes success, because `code` is set only
                // inside the null check.
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(result.Html);

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResSetting.STR_CODE]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The data token is serialized compactly, such as a JSON array, and passed
                        // as one string argument.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ResSetting.STR_DATA], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String1 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("/fail2" + ex.ToString());
            }
        }
    }
}
