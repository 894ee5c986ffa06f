/*
 * Both methods are called from page JavaScript and follow the same pattern: POST to a server
 * endpoint with authorization, parse the reply as JSON only when the status is 200, and read its
 * "r" field as an EnumErrorCode. They then switch to the UI thread of parentForm to hand the
 * result to a JavaScript callback, or run the page's global ErrorCallback with a resource message.
 * Any exception is only logged, so the page gets no callback at all in that case.
 */
using System;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp;
using System.Net;
using LandaTix.Code.Models;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 登录/注册 Js对象
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 获取验证码,这个方法主要应用在登陆注册
        /// </summary>
        /// <returns></returns>
        public void GetVerifyCode(IJavascriptCallback callback)
        {
            try
            {
                // The request has no body; authorization is handled by HttpPost_WithAuth.
                string url = Config.ServerURL + "/GetVerifyCode";
                var output = HttpModule.HttpPost_WithAuth(url, null);

                JObject jData;

                if (output.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(output.Html);
                }
                else
                {
                    jData = null;
                }

                // code starts as error and changes only when jData was parsed, so the success
                // branch below can use jData without a null check.
                bool success = jData != null;
                EnumErrorCode code = EnumErrorCode.error;

                if (success)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["r"]);
                }

                // Callbacks and page script are run on the form's UI thread, switching to it only
                // when the call comes from another thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The local "Setting" value is merged into the server reply under the key
                        // "setting", and the whole object goes to the page.
                        jData.Add("setting", Config.GetLocalSettingValue("Setting"));
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("ErrorCallback('" + Res.Public.String33 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Nothing is reported back to JavaScript here.
                LogHelper.Log("Error :" + ex.ToString());  //捕获js异常
            }
        }

        /// <summary>
        /// 检查验证码或发送密码修改邮件
        /// </summary>
        /// <param name="param">{type:0或1,code:111,email:''}</param>
        /// <param name="callback"></param>
        /// <param name="errorCallback"></param>
        public void VerifyCreoAndSendPwdUpdateEmail(string param, IJavascriptCallback callback, IJavascriptCallback errorCallback)
        {
            try
            {
                string url = Config.ServerURL + "/VerifyCreoAndSendPwdUpdateEmail";
                // param is JSON text, for example {type:0,code:111,email:''}, sent as the request
                // body. Text that fails to parse throws, and the catch below only logs it.
                var output = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                JObject jData;

                if (output.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(output.Html);
                }
                else
                {
                    jData = null;
                }

                bool success = jData != null;  //请求成功
                EnumErrorCode code = EnumErrorCode.error;

                if (success)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["r"]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Unlike GetVerifyCode, only the reply's "data" member is passed back.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        // On failure both the caller's errorCallback (with no arguments) and the
                        // page-wide ErrorCallback run.
                        errorCallback.ExecuteAsync();
                        parentForm.ExecuteJavascript("ErrorCallback('" + Res.Public.String33 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("Error :" + ex.ToString());  //捕获js异常
            }
        }
    }
}
