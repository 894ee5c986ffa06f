/*
 * Exposes three login-related actions to page JavaScript: log in, log out, and change profile
 * data. Each action posts to a path under Config.ServerURL through HttpModule.HttpPost_WithAuth on
 * a thread-pool task and reads the integer "code" from the JSON reply. It then switches to the UI
 * thread through the shared parentForm, where it either runs the script callback or shows a page
 * alert. Any exception is only logged, and in that case neither the callback nor the alert runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// AJAX登录
        /// </summary>
        public void AjaxLogin(string param, IJavascriptCallback jscb)
        {
            // The request runs on a pool thread, so the method returns to the JavaScript caller at
            // once and the result arrives later through the callback or an alert.
            Task.Run(delegate()
            {
                try
                {
                    string url = Config.ServerURL + "/Login/FriendlyLogin_Ajax";
                    // If param is JSON but not an object, the cast throws, and control goes to the
                    // catch block.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, (JObject)JsonConvert.DeserializeObject(param));
                    EnumErrorCode code;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // Using "as" turns a reply that is not a JSON object into null, which maps
                        // to error instead of throwing; a reply that is not JSON at all still
                        // throws.
                        JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        bool flag = jObject != null;
                        if (flag)
                        {
                            // The server's numeric code is cast to EnumErrorCode, and only the
                            // success member counts as success below.
                            code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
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
                    // Both the callback and the alert run on the UI thread, whichever thread the
                    // request finished on.
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        bool flag2 = code == EnumErrorCode.success;
                        if (flag2)
                        {
                            // On login success the callback gets no arguments.
                            jscb.ExecuteAsync();
                        }
                        else
                        {
                            // The resource text is placed inside a single-quoted JavaScript string
                            // literal.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only the log records the failure, so the page is given no callback and no
                    // alert.
                    LogHelper.Log(Res.Setting.String53 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// AJAX退出
        /// </summary>
        public void AjaxLogout(IJavascriptCallback callback)
        {
            Task.Run(delegate()
            {
                try
                {
                    string url = Config.ServerURL + "/Login/Logout_Ajax";
                    // jData stays null unless the status is OK, and a null jData maps to error
                    // below.
                    JObject jData = null;
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, null);
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag)
                    {
                        // JObject.Parse throws if the body is not a JSON object, so such replies
                        // end in the catch block.
                        jData = (JObject)JObject.Parse(httpResult.Html);
                    }
                    bool flag2 = jData != null;
                    EnumErrorCode code;
                    if (flag2)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        bool flag3 = code == EnumErrorCode.success;
                        if (flag3)
                        {
                            // Only the reply's "data" member is passed on, as compact JSON text;
                            // if "data" is absent, the text passed is "null".
                            callback.ExecuteAsync(new object[]
					        {
						        JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None)
					        });
                        }
                        else
                        {
                            // Logout failure uses a different alert text from login and profile
                            // failures.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Setting.String54 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// AJAX修改个人资料
        /// </summary>
        public void AjaxModifyData(string param, IJavascriptCallback callback)
        {
            Task.Run(delegate()
            {
                try
                {
                    string url = Config.ServerURL + "/Login/ChangeData_Ajax";
                    // A param that is not a JSON object makes Parse throw before any request is
                    // sent.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    EnumErrorCode code;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // Parse throws instead of returning null, so a non-object reply is handled
                        // in the catch block.
                        JObject jObject = (JObject)JObject.Parse(httpResult.Html);
                        bool flag = jObject != null;
                        if (flag)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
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
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        bool flag2 = code == EnumErrorCode.success;
                        if (flag2)
                        {
                            // On success the callback gets an empty argument array, so the page
                            // learns only that the change succeeded.
                            callback.ExecuteAsync(new object[0]);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Profile-change failures are logged under their own prefix, which separates
                    // them from login and logout failures.
                    LogHelper.Log(Res.Setting.String55 + ex.ToString());
                }
            });
        }
    }
}
