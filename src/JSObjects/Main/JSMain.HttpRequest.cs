/*
 * Posts a JSON request from the page to the server's HttpRequestToServer endpoint with
 * authentication, reads a result code from the JSON reply, and either passes the reply's "data"
 * member back to the page's callback or shows a message through JavaScript. Both methods run the
 * same steps, and only the UI step is marshalled onto the form's thread.
 */
using System;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary> 聊天界面主内核使用得到的方法
    /// </summary>
    public partial class JSMain
    {
        /// <summary> 发送http请求到后台
        /// </summary>
        public void HttpRequestToServer(string param, IJavascriptCallback callback)
        {
            try
            {
                var url = Config.ServerURL + "/HttpRequestToServer";
                var task = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // The code starts as error, so a non-OK status or a missing code field leads to
                // the message branch.
                Enums.EnumErrorCode code = Enums.EnumErrorCode.error;
                JObject jData = null;
                if (task.StatusCode == HttpStatusCode.OK)
                {
                    // JObject.Parse throws on a reply that is not a JSON object, and that lands in
                    // the catch below.
                    jData = (JObject) JObject.Parse(task.Html);
                    if (jData != null)
                    {
                        code = (Enums.EnumErrorCode) CheckData.Check_Int(jData[Res.Public.String5]);
                    }
                }

                // The callback and the script both run on the UI thread. The callback gets "data"
                // serialized without indentation.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == Enums.EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(
                            JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("showMessage('" + Res.Public.String48 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                // Bad param JSON or a failed parse is only logged here, and the callback is never
                // called.
                LogHelper.Log(Res.Public.String180 + e);
            }
        }

        /// <summary> 发送同步http请求到后台
        /// </summary>
        public void HttpRequestToServerSync(string param, IJavascriptCallback callback)
        {
            // These steps match HttpRequestToServer, including the same endpoint and the same
            // UI-thread handling.
            try
            {
                var url = Config.ServerURL + "/HttpRequestToServer";
                var task = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                Enums.EnumErrorCode code = Enums.EnumErrorCode.error;
                JObject jData = null;
                if (task.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject) JObject.Parse(task.Html);
                    if (jData != null)
                    {
                        code = (Enums.EnumErrorCode) CheckData.Check_Int(jData[Res.Public.String5]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == Enums.EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(
                            JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("showMessage('" + Res.Public.String48 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log(Res.Public.String180 + e);
            }
        }
    }
}
