/*
 * Sends the page's JSON argument to the server as an authenticated POST, for three profile
 * changes: password, personal details and avatar. Each method turns the HTTP reply into an error
 * code. It then runs a page script on the parent form's UI thread: either a method-specific
 * success function or showError with a Setting string. The value returned to the page is the same
 * fixed JSON in every case, so the page learns the outcome only from those script calls.
 */
using LandaTix.Forms;
using Mi.Common;
using LandaTix.Code.Helper;
using LandaTix.Controls;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using System;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;
using CefSharp.WinForms;
using CefSharp;
using LandaTix.Res;
 
   
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 说明：修改密码方法
        /// 参数：oldpass 原密码
        /// 参数：newpass 新密码
        /// 参数：repass 重复密码
        /// </summary>
        public JsStringResult UpdatePass(string param)
        {
            try
            {
                string url = Config.ServerURL + "/user/updatePass/";
                // param is parsed before posting. Malformed JSON throws here and goes to the
                // catch, so no request is sent and no script runs.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starts as error and changes only when the reply is a JSON object with a code,
                // so a non-200 status or a body that is not a JSON object reaches showError.
                EnumErrorCode code = EnumErrorCode.error;
                var success = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                if (success)
                {
                    // A body that is not valid JSON throws rather than giving null, which skips
                    // the UI callback. Valid JSON that is an array or a scalar becomes null
                    // through the as cast.
                    var obj = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    var hasSuccess = obj != null;
                    if (hasSuccess)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }
                
                // Script calls are made on the form's UI thread. The lambda captures code only
                // after its value is final.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("updatePassSuccess();");
                    }
                    else
                    {
                        // Setting.String5 is placed between single quotes as a script string
                        // literal.
                        this.parentForm.ExecuteJavascript("showError('" + Setting.String5 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                // Only logs the exception, so the page gets no success or error callback on this
                // path.
                LogHelper.Log("修改密码错误：" + ex.ToString());
            }
            // This result is returned after success, after a server error and after an exception.
            // The page must rely on the script callbacks instead.
            return "{\"success\":true}";
        }

        /// <summary>
        /// 说明：保存个人资料方法
        /// 参数：nickname  昵称
        /// 参数：gender    性别
        /// 参数：birthday  生日
        /// 参数：mobile    手机号
        /// 参数：telephone 电话
        /// 参数：email     邮箱
        /// 参数：qq        imqq
        /// 参数：weixin    微信
        /// 参数：company   公司
        /// 参数：position  职位
        /// 参数：remark    个性物语
        /// </summary>
        public JsStringResult UpdatePerInfo(string param)
        {
            try
            {
                string url = Config.ServerURL + "/user/updateperinfo/";
                // Same flow as UpdatePass, but posts to the personal-info endpoint with the fields
                // listed in the summary.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Same default as in UpdatePass: only a JSON object reply with a success code
                // counts as success.
                EnumErrorCode code = EnumErrorCode.error;
                var success = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                if (success)
                {
                    var obj = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    var hasSuccess = obj != null;
                    if(hasSuccess)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Unlike the other two success callbacks, this one is passed an empty
                        // string argument.
                        this.parentForm.ExecuteJavascript("updateInfoSuccess('');");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("showError('" + Setting.String7 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                // As in UpdatePass, an exception thrown while posting or parsing leaves the page
                // without a callback.
                LogHelper.Log("保存个人资料错误：" + ex.ToString());
            }
            return "{\"success\":true}";
        }

        /// <summary>
        /// 说明：更新头像方法
        /// 参数：avatar 头像
        /// </summary>
        public JsStringResult UpdateFace(string param)
        {
            try
            {
                string url = Config.ServerURL + "/user/updateavatar/";
                // Posts to the avatar endpoint with the same authentication and reply parsing as
                // the two methods above.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Same default as in UpdatePass: only a JSON object reply with a success code
                // counts as success.
                EnumErrorCode code = EnumErrorCode.error;
                var success = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                if (success)
                {
                    var obj = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    var hasSuccess = obj != null;
                    if (hasSuccess)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(obj["code"]);
                    }
                }
                // Wrapped in an explicit Action delegate, but it runs the same way as the lambdas
                // above.
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate()
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("updateFaceSuccess();");
                    }
                    else
                    {
                        // Setting.String3 is shown for every non-success result, including a
                        // non-200 status.
                        this.parentForm.ExecuteJavascript("showError('" + Setting.String3 + "');");
                    }
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("更新头像错误：" + ex.ToString());
            }
            // Same fixed reply as the other two methods, whatever the upload result.
            return "{\"success\":true}";
        }
    }
}
