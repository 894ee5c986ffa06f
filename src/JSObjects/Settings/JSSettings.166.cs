using CefSharp.WinForms.Internals;
using Mi.Framework.Common;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Settings.Model;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        // 从Js调用
        #region 系统设定

        /// <summary>
        /// 获取系统设定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void GetSystemSetting(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + Res.Setting.String141;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // Stays error unless a 200 reply carries a success code, so a failed request or an
                // unexpected code both take the error branch.
                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String139]);
                    }
                }
                // The HTTP call above runs on the calling thread; only the callback and the error
                // script are run on the form's UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Only the String140 member of the reply goes to the page, as compact
                        // JSON.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Res.Setting.String140], Formatting.None));
                    }
                    else
                    {
                        ((FSettings)parentForm).ExecuteJavascript(Res.Setting.String142 + Res.Setting.String1 + Res.Setting.String143);
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions, such as a JObject.Parse failure on param or a reply that is not a
                // JSON object, are only logged. The page then gets neither the callback nor the
                // error script.
                LogHelper.Log(Res.Setting.String144 + ex.ToString());
            }
        }

        /// <summary>
        /// 更新系统设定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UpdateSystemSetting(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + Res.Setting.String145;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String139]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Success carries no payload; the page only learns that the update was
                        // accepted.
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        ((FSettings)parentForm).ExecuteJavascript(Res.Setting.String142 + Res.Setting.String52 + Res.Setting.String143);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String144 + ex.ToString());
            }
        }

        /// <summary>
        /// 保存系统设定
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SaveSystemSetting(string json, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                HttpResult result;
                JObject jobj = JObject.Parse(json);
                // The reply is checked the same way as the server calls above.
                result = this.SaveSystemSetting(jobj);
                JObject jData = null;
                var code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String139]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Echoes back the settings the page sent, not the reply body.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jobj, Formatting.None));
                    }
                    else
                    {
                        ((FSettings)parentForm).ExecuteJavascript(Res.Setting.String146);
                    }
                });
            }
            catch (Exception ex)
            {
                // As above, a failure here leaves the page without a callback.
                LogHelper.Log(Res.Setting.String147 + ex.ToString());
            }
        }

        #endregion
    }
}
