/*
 * Settings-page bridge methods for function auth codes and applet selection. SendMessageBack and
 * CheckAuthCode share one pattern: post the page's JSON off the UI thread, and accept only an OK
 * reply whose Dialog_GetFunctionAuthCode.s_code field reads as success. They then call the page's
 * named callback with an object holding s_success:true and the s_result member as data, or else
 * run the script in Res.Setting.String52. ChooseApp instead opens a modal frmChooseApplet on the
 * UI thread and returns its Content. Here callback is the name of a global JavaScript function,
 * not a CefSharp callback object.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.HttpAPI;
using LandaTix.Code.HttpAPI.Settings;
using LandaTix.Forms;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 系统设置对象类。
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 向网页发送信息。
        /// </summary>
        [MiMethodInfo("(json, callback)", "向网页发送信息。")]
        private void SendMessageBack(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    // The endpoint is Dialog_GetFunctionAuthCode.post_url under the server
                    // address; CheckAuthCode reaches its endpoint through GetFunctionAuthCode
                    // instead.
                    string url = Config.ServerURL + Dialog_GetFunctionAuthCode.post_url;
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    // bSuccess stays false for a non-200 status, for a body that is not an object
                    // and for any code other than success, and all three lead to the same String52
                    // script.
                    bool bSuccess = false;
                    JObject jData = null;

                    bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        bool isHavaeData = jData != null;
                        if (isHavaeData)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Dialog_GetFunctionAuthCode.s_code]);
                            if (code == EnumErrorCode.success) bSuccess = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (bSuccess)
                        {
                            // The script text has the shape
                            // callback({<s_success>:true,data:<s_result as one-line JSON>}).
                            parentForm.ExecuteJavascript(callback + "({" + Dialog_GetFunctionAuthCode.s_success + ":true" +
                                       ",data:" + JsonConvert.SerializeObject(jData[Dialog_GetFunctionAuthCode.s_result], Formatting.None) +
                                       "})");
                            return;
                        }

                        // The resource text is executed as a script on its own, with nothing
                        // wrapped around it.
                        parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String52 + "");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[JSSettings.SendMessageBack]" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 验证授权码是否有效。
        /// </summary>
        [MiMethodInfo("(json, callback)", "验证授权码是否有效。")]
        public void CheckAuthCode(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    // Same flow as SendMessageBack, except that the deserialized page JSON goes
                    // through GetFunctionAuthCode.
                    HttpResult result = GetFunctionAuthCode(JsonConvert.DeserializeObject(json));
                    bool bSuccess = false;
                    JObject jData = null;

                    bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        bool isHavaeData = jData != null;
                        if (isHavaeData)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Dialog_GetFunctionAuthCode.s_code]);
                            if (code == EnumErrorCode.success) bSuccess = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (bSuccess)
                        {
                            parentForm.ExecuteJavascript(callback + "({" + Dialog_GetFunctionAuthCode.s_success + ":true" +
                                       ",data:" + JsonConvert.SerializeObject(jData[Dialog_GetFunctionAuthCode.s_result], Formatting.None) +
                                       "})");
                            return;
                        }

                        parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String52 + "");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("【JSSettings.CheckAuthCode】" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 显示选择小程序。
        /// </summary>
        [MiMethodInfo("(json, callback)", "显示选择小程序")]
        public void ChooseApp(string json, string callback)
        {
            // Parsing happens on the caller's thread before the dialog opens; JSON that is not an
            // object makes obj null, so reading APPID from it throws.
            JObject obj = JsonConvert.DeserializeObject(json) as JObject;
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // The dialog is modal on the UI thread and starts with the APPID taken from the
                // page's JSON.
                var frm = new frmChooseApplet();
                frm.AppID = CheckData.Check_String(obj[MiSetting.APPID]);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Only an OK result reaches the page, so cancelling calls no callback.
                    // frm.Content is parsed as JSON and written back out with ToString.
                    parentForm.ExecuteJavascript(callback + "({" + Dialog_GetFunctionAuthCode.s_success + ":true" +
                               ",data:" + JsonConvert.DeserializeObject(frm.Content)?.ToString() +
                               "})");
                }
            });
        }
    }
}
