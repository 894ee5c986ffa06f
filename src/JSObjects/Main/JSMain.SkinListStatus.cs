/*
 * Three handlers follow the same flow. Each posts the page's JSON text to a server endpoint with
 * authentication on a background task, reads a numeric result code from the reply, and then moves
 * to the form's UI thread. On any code other than success, the handler runs the page's
 * OnHandleError with a Setting string. On success, it runs the JavaScript callback, passing either
 * the serialized data member or, for logout, no arguments. If an exception reaches a catch block,
 * it is only logged, and neither the callback nor OnHandleError runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using Mi;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// Returns at once, because the request runs on a separate task. param must be JSON object
        /// text: JObject.Parse throws on anything else, which ends in the catch block.
        /// </summary>
        public void apiGetSkinInfoList(int userID, string param, IJavascriptCallback callback) {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = $"{Config.ServerURL}/usr/GetSkinInfoList";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    // Starts as error, so a non-OK HTTP status keeps it and takes the error path
                    // without reading the body.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            // The member under Setting.String55595 is read through Check_Int and
                            // cast to EnumErrorCode. Only EnumErrorCode.success leads to the
                            // callback.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String55595]);
                        }
                    }
                    // The work so far ran off the UI thread. The page is only touched inside this
                    // UI-thread lambda.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            // On this path the callback is never executed, so the page learns of
                            // the failure only through OnHandleError.
                            parentForm.ExecuteJavascript("OnHandleError('" + Setting.String1 + "')");
                            return;
                        }
                        // Only the Setting.String55596 member goes back. It is serialized as
                        // compact JSON text, so the page receives a string it must parse.
                        callback.ExecuteAsync(new object[]
                        {
                            JsonConvert.SerializeObject(jData[Setting.String55596], Formatting.None)
                        });
                    });
                }
                catch (Exception ex)
                {
                    // Logging is the only reaction here: the page gets neither a callback nor an
                    // error message.
                    LogHelper.Log("apiGetSkinInfoList: " + ex.ToString());
                }
            });
        }


        /// <summary>
        /// Follows the same steps as apiGetSkinInfoList, but failure reports Setting.String52 and
        /// success returns no data.
        /// </summary>
        public void apiLogout(int userID, string json, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = $"{Config.ServerURL}/usr/Logout";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(json));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String55595]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("OnHandleError('" + Setting.String52 + "')");
                            return;
                        }
                        // The callback gets an empty argument array, so it only signals success.
                        callback.ExecuteAsync(new object[0]);
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("apiLogout: " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Follows the same steps as apiGetSkinInfoList, but errors report Setting.String52 instead
        /// of Setting.String1.
        /// </summary>
        public void apiGetAllStatus(int userID, string param, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = $"{Config.ServerURL}/usr/GetAllStatus";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String55595]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("OnHandleError('" + Setting.String52 + "')");
                            return;
                        }
                        callback.ExecuteAsync(new object[]
                        {
                            JsonConvert.SerializeObject(jData[Setting.String55596], Formatting.None)
                        });
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("apiGetAllStatus: " + ex.ToString());
                }
            });
        }
    }
}
