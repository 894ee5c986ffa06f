/*
 * Three handlers that page script calls through CefSharp. Each posts the caller's JSON text, with
 * authentication, to an endpoint under Config.ServerURL and turns the reply into a result code.
 * The request runs on the calling thread, and the outcome is then handed to parentForm's UI
 * thread. On success the page's callback is invoked; otherwise a fixed script runs on the form.
 * Exceptions are logged and leave the callback unanswered.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// Posts param to its endpoint and, on success, passes one member of the reply to callback
        /// as a compact JSON string.
        /// </summary>
        public void loadPage(string param, IJavascriptCallback callback)
        {
            try
            {
                var url = Config.ServerURL + Sys_Resource_String.String169148;
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // Stays error unless an OK reply carries the success code, so a status of 500
                // leads straight to the failure script.
                var code = EnumErrorCode.error;
                var jData = null as JObject;

                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // JObject.Parse throws on a body that is not a JSON object; the catch below
                    // then logs it and neither callback nor script runs.
                    jData = (JObject)JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        // The numeric field is cast straight to EnumErrorCode, so any value other
                        // than the success member counts as failure.
                        code = (EnumErrorCode)(CheckData.Check_Int(jData[Sys_Resource_String.String11262]));
                    }
                }

                // The callback and the form's script execution are marshalled to the UI thread
                // here, with code and jData captured by the lambda.
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    var success = code == EnumErrorCode.success;
                    if (success)
                    {
                        // If the member is absent, the indexer yields null and the callback
                        // receives the JSON text null.
                        callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(jData[Sys_Resource_String.String11286], Formatting.None) });
                        return;
                    }
                    // This failure path is identical in all three handlers.
                    this.parentForm.ExecuteJavascript(Sys_Resource_String.String55566 + Res.Public.String33 + Sys_Resource_String.String19316);
                }));
            }
            catch (Exception ex)
            {
                // Each handler logs with its own prefix, so the log shows which one failed.
                LogHelper.Log(Sys_Resource_String.String169208 + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same flow as loadPage, but on success the callback gets no arguments.
        /// </summary>
        public void queryUserByNumber(string param, IJavascriptCallback callback)
        {
            try
            {
                var url = Config.ServerURL + Sys_Resource_String.String169008;
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                var code = EnumErrorCode.error;
                var jData = null as JObject;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(CheckData.Check_Int(jData[Sys_Resource_String.String11262]));
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    var success = (code == EnumErrorCode.success);
                    if (success)
                    {
                        callback.ExecuteAsync();
                        return;
                    }
                    this.parentForm.ExecuteJavascript(Sys_Resource_String.String55566 + Res.Public.String33 + Sys_Resource_String.String19316);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Sys_Resource_String.String169074 + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same flow again, and success only signals the callback without passing reply
        /// data.
        /// </summary>
        public void logout(string param, IJavascriptCallback callback)
        {
            try
            {
                var url = Config.ServerURL + Sys_Resource_String.String43142;
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                var code = EnumErrorCode.error;
                var jData = null as JObject;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(CheckData.Check_Int(jData[Sys_Resource_String.String11262]));
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    var success = code == EnumErrorCode.success;
                    if (success)
                    {
                        callback.ExecuteAsync();
                        return;
                    }
                    this.parentForm.ExecuteJavascript(Sys_Resource_String.String55566 + Res.Public.String33 + Sys_Resource_String.String19316);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Sys_Resource_String.String169282 + ex.ToString());
            }
        }
    }
}
