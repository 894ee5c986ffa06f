/*
 * Sends the page's login, unlock and lock requests to the server from a JavaScript-bound object
 * and reports the outcome back to the page. Each method follows the same path: deserialize the
 * JSON argument, post it with HttpModule.HttpPost_WithAuth on a thread-pool task, read the "code"
 * field of the reply, then switch to the UI thread. On success the JavaScript callback is run;
 * otherwise a page function named by a Setting string is executed with argument 0. Exceptions are
 * only logged, so in that case neither the callback nor the page function runs.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Forms;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void Login(string param, IJavascriptCallback callback)
        {
            // The work is wrapped in a delegate and started with Task.Run, so the blocking HTTP
            // post does not hold up the caller from the page.
            Action action = delegate()
            {
                try
                {
                    string path = Config.ServerURL + "/Home/Login";
                    // param must be valid JSON; a parse error here throws and ends in the catch
                    // block, so the page gets no reply.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(path, JsonConvert.DeserializeObject(param));
                    // Starts as error, so anything short of HTTP 200 with a JSON object carrying a
                    // success code takes the failure branch; for example a 500 status, or a body
                    // that is a JSON array and becomes null after the as JObject cast.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns the "code" token into an int, which is then cast to
                            // EnumErrorCode and compared with success below.
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }
                    // The callback and ExecuteJavascript calls run on the UI thread, so they are
                    // marshalled through InvokeOnUiThreadIfRequired.
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Only the "data" part of the reply is passed to the page,
                            // re-serialized as compact JSON text.
                            callback.ExecuteAsync(new object[]
                            {
                                JsonConvert.SerializeObject(jData["data"], Formatting.None)
                            });
                            return;
                        }
                        // On failure the callback is not run; instead a page function named by
                        // Setting.String1 is called with 0.
                        parentForm.ExecuteJavascript(string.Concat("", Setting.String1, "(0)"));
                    });
                }
                catch (Exception ex)
                {
                    // The exception is logged together with the endpoint path, and nothing is sent
                    // back to the page.
                    LogHelper.Log("/Home/Login    出错：" + ex);
                }
            };
            Task.Run(action);
        }

        /// <summary>
        /// 解除锁定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void Unlock(string param, IJavascriptCallback callback)
        {
            // Same flow as Login, but it posts to /Account/Unlock and the callback gets no
            // arguments.
            Action action = delegate
            {
                try
                {
                    string path = Config.ServerURL + "/Account/Unlock";
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(path, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jObject != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(new object[0]);
                            return;
                        }
                        // Unlock and Lock both report failure through the same page function,
                        // Setting.String52.
                        parentForm.ExecuteJavascript("" + Setting.String52 + "(0)");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("/Account/Unlock    出错：" + ex);
                }
            };
            Task.Run(action);
        }

        /// <summary>
        /// 锁定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void Lock(string param, IJavascriptCallback callback)
        {
            // Same flow as Unlock, posting to /Account/Lock.
            Action action = delegate
            {
                try
                {
                    string path = Config.ServerURL + "/Account/Lock";
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(path, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jObject != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(new object[0]);
                            return;
                        }
                        parentForm.ExecuteJavascript("" + Setting.String52 + "(0)");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("/Account/Lock    出错：" + ex);
                }
            };
            // Returns at once; the result reaches the page later through the callback or the
            // failure function.
            Task.Run(action);
        }
    }
}
