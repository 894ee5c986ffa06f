/*
 * UpdateSystemSetting posts the page's JSON to an endpoint whose path comes from a resource string
 * and reads the reply's code from a field named by a resource. On the UI thread it then either
 * calls the page's callback with no arguments or runs an error script built from resources.
 * JObject.Parse throws on input or a reply that is not a JSON object, and that exception is only
 * logged, so the page gets no answer.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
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
                // Starting at error means a non-OK status leads to the error script.
                var code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html) as JObject;
                    if (jData != null)
                    {
                        // Both the field name and the endpoint path come from resources, so a
                        // change to those resources changes which field decides success.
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

        #endregion
    }
}
