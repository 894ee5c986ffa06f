/*
 * Two page-callable methods send a JSON payload from the page to a server endpoint with
 * authorization and parse the reply. Each reads the reply's error field as an error code, then, on
 * the form's UI thread, either runs the page's callback or shows an alert. Both follow the same
 * steps and differ only in the endpoint. Exceptions are logged and swallowed.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Database;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 个人信息设置
    /// </summary>
    public partial class JSSettings
    {

        /// <summary>
        /// 保存个人信息
        /// </summary>
        public void Settings_SaveUserInfo(string param, IJavascriptCallback jscb)
        {
            // If anything throws, including parsing param or the reply, the exception is only
            // logged, and neither the callback nor the alert runs.
            try
            {
                //将个人信息提交到服务器
                string url = Config.ServerURL + ConstDefine.gstrModifyUserInfo;
                // param is parsed into a generic JSON object before posting, so malformed JSON
                // throws here and lands in the catch.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                bool flag = result.StatusCode == HttpStatusCode.OK;
                JObject jobject = null;
                if (flag)
                {
                    // The body is parsed only on a 200 OK reply; JSON that is not an object, such
                    // as an array, becomes null through the as cast and counts as failure.
                    jobject = JsonConvert.DeserializeObject(result.Html) as JObject;
                }

                bool isSuccess = jobject != null;
                // Defaults to error, so a non-OK status or a non-object reply leads to the alert
                // branch.
                EnumErrorCode code = EnumErrorCode.error;
                if (isSuccess)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jobject[ConstDefine.gstrerror]);
                }


                // The callback and alert are marshalled to the form's UI thread, while the HTTP
                // request above runs synchronously on the calling thread.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback gets no arguments, so the page learns only that the save
                        // succeeded.
                        jscb.ExecuteAsync();
                    }
                    else
                    {
                        // The message is serialized as a JSON string, making it a quoted
                        // JavaScript literal inside alert().
                        this.parentForm.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(Setting.String52 + ":" + ConstDefine.gstrerror + ":" + 19316) + ");");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(ConstDefine.gstrexcepr + ":" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存个人设置
        /// </summary>
        public void Settings_SaveUserSetting(string param, IJavascriptCallback jscb)
        {
            try
            {
                //将个人设置提交到服务器
                string url = Config.ServerURL + ConstDefine.gstrModifyUserSetting;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                // Same steps as Settings_SaveUserInfo, posting to the user-setting endpoint
                // instead.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jobject = null;
                bool flag = result.StatusCode == HttpStatusCode.OK;
                if (flag)
                {
                    jobject = JsonConvert.DeserializeObject(result.Html) as JObject;
                }

                bool isSuccess = jobject != null;
                if (isSuccess)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jobject[ConstDefine.gstrerror]);
                }


                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        jscb.ExecuteAsync();
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(Setting.String52 + ":" + ConstDefine.gstrerror + ":" + 19316) + ");");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(ConstDefine.gstrexcepr + ":" + ex.ToString());
            }
        }

    }
}
