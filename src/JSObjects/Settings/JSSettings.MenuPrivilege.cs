/*
 * Exposes two methods that page JavaScript calls to load the current user's menu privileges and
 * selected system settings from the server. Each gets an HttpResult and parses the body as a JSON
 * object only on 200 OK. It then reads the "result" field as an EnumErrorCode. On the parent
 * form's UI thread it either passes the "data" token to the JavaScript callback or runs a script
 * on the form. Exceptions are logged and leave the callback uncalled.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;

using CefSharp;
using CefSharp.WinForms.Internals;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Javascript调用此方法获取当前用户菜单显示、操作权限
        /// </summary>
        public void GetSystemMenuPrivilege(IJavascriptCallback jscb)
        {
            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + Res.Setting.String1, "");

                // Any status other than 200 leaves jData null, so code stays error.
                bool bProcRes = result.StatusCode == System.Net.HttpStatusCode.OK ? true : false;

                JObject jData = null;
                if (bProcRes)
                {
                    // The "as JObject" cast gives null when the body is a JSON array or scalar,
                    // which also leads to the error branch.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                }

                EnumErrorCode code = EnumErrorCode.error;
                if (jData != null)
                {
                    // Only a "result" value that converts to success lets the data reach
                    // JavaScript.
                    code = (EnumErrorCode)CheckData.Check_Int(jData["result"]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }

                // Runs on parentForm's UI thread, marshalling there when called from another
                // thread.
                parentForm.InvokeOnUiThreadIfRequired(() => {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback receives a JSON string with both code and the "data" token.
                        jscb.ExecuteAsync(JsonConvert.SerializeObject(new { code = code, data = jData["data"] }));
                    }
                    else
                    {
                        // On failure the callback is not invoked; a script built from resource
                        // strings with the quoted path is run instead.
                        parentForm.ExecuteJavascript(Res.Public.String33 + "'" + Res.Setting.String1 + "'" + Res.Public.String34);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("Javascript调用C#【GetSystemMenuPrivilege】方法异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取当前用户部分系统参数设置
        /// </summary>
        public void GetSystemSettings(string param, IJavascriptCallback jscb)
        {
            try
            {
                // param must be a JSON array; if parsing fails, the exception goes to the catch
                // below.
                HttpResult result = GetSystemSettings(JsonConvert.DeserializeObject<List<object>>(param));

                bool bProcRes = result.StatusCode == System.Net.HttpStatusCode.OK ? true : false;

                JObject jData = null;
                if (bProcRes)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                }

                EnumErrorCode code = EnumErrorCode.error;
                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["result"]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }

                parentForm.InvokeOnUiThreadIfRequired(() => {

                    if (code == EnumErrorCode.success)
                    {
                        // The callback here receives only the text of the "data" token, without
                        // the code.
                        jscb.ExecuteAsync(jData["data"].ToString());
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Res.Public.String33 + "'" + Res.Setting.String1 + "'" + Res.Public.String34);
                    }

                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("Javascript调用C#【GetSystemSettings】方法异常：" + ex.ToString());
            }
        }

    }
}
