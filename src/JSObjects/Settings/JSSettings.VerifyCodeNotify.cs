/*
 * Three settings actions that JavaScript can call follow one pattern. Each runs on a thread-pool
 * task, POSTs with authentication to a server path, and reads a result code from the JSON reply.
 * It then moves to the settings form's UI thread to either run a page script or invoke the page
 * callback. A non-OK HTTP status or a reply that is not a JSON object leaves the code at error.
 * Any exception is only logged, so in that case the JavaScript callback is never run.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 2.验证验证码后通知结果
        public void NotifyVerifyCodeResult(string param, IJavascriptCallback jscb)
        {
            // The request runs on a pool thread so the caller is not blocked; any form access
            // afterwards has to be marshalled back to the UI thread.
            Task.Run(() =>
            {
                try
                {
                    //发送请求
                    string url = Config.ServerURL + Setting.String138;
                    // The incoming JSON text is deserialized into an object and sent as the
                    // request body.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    // A non-OK status, or a body that parses to something other than an object (an
                    // array, for instance), gives null here, so code stays at error.
                    JObject jData = result.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String136b]);
                    }
                    // Invoke blocks this pool thread until the UI delegate finishes, unlike the
                    // other two methods.
                    parentForm.Invoke(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {

                        }
                        else
                        {
                            ((FSettings)parentForm).ExecuteJavascript(Setting.String1 + Setting.String139);
                        }
                        // The callback runs whatever the code was, after the error script if one
                        // was run.
                        jscb.ExecuteAsync();
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.String146 + ex);
                }
            });
        }
        #endregion

        #region 3.发送设置
        public void SendSettings(string param, IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    //发送请求
                    string url = Config.ServerURL + Setting.String140;
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = result.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String136b]);
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Here the callback runs only on success; on failure the page gets the
                            // error script instead and the callback is not called.
                            jscb.ExecuteAsync();
                        }
                        else
                        {
                            ((FSettings)parentForm).ExecuteJavascript(Setting.String143 + Setting.String52 + Setting.String137);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.String145 + ex);
                }
            });
        }
        #endregion

        #region 4.绑定手机号通知服务器
        public void NotifyCodeOnChange(IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    //发送请求
                    string url = Config.ServerURL + Setting.String136;
                    // No body is posted; the request itself is the notification.
                    var result = HttpModule.HttpPost_WithAuth(url, null);
                    EnumErrorCode code = EnumErrorCode.error;
                    // JObject.Parse throws on a body that is not a JSON object, and the catch
                    // below logs it.
                    JObject jData = result.StatusCode == HttpStatusCode.OK ? JObject.Parse(result.Html) : null;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String136b]);
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The selected field of the reply is re-serialized compactly and
                            // passed to the page as a string.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Setting.String142], Formatting.None));
                        }
                        else
                        {
                            ((FSettings)parentForm).ExecuteJavascript(Setting.String143 + Setting.String52 + Setting.String137);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.String144 + ex);
                }
            });
        }
        #endregion
    }
}
