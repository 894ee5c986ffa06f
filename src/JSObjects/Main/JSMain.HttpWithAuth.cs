/*
 * Forwards a JSON request from page script to the server's RedirectServer endpoint with an
 * authenticated POST. It then hands the reply's data member to the script callback, or runs an
 * error script in the main window. Both methods post the parsed param, read the reply's numeric
 * code, and switch to the UI thread before touching the callback or form. HTTP_WITH_AUTH blocks
 * its caller during the request, while HTTP_WITH_AUTH_ASYNC does the same work on a thread-pool
 * task.
 */
using System;
using Newtonsoft.Json.Linq;
using CefSharp;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using CefSharp.WinForms.Internals;
using System.Net;
using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// The POST runs on the calling thread, so the caller waits for the server, and only the
        /// result handling is posted to the UI thread.
        /// </summary>
        public void HTTP_WITH_AUTH(string param, IJavascriptCallback callback)
        {
            try
            {

                string url = Config.ServerURL + "/RedirectServer";
                HttpResult postResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                JObject jData;
                EnumErrorCode code;
                if (postResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(postResult.Html) as JObject;
                    code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    
                }
                else
                {
                    // A non-OK status leaves jData null, and that alone sends the UI step to the
                    // error script.
                    jData = null;
                    code = EnumErrorCode.success;
                }
                // BeginInvoke queues the lambda and returns without waiting, so an exception
                // thrown inside it is not caught by the catch below.
                parentForm.BeginInvoke(new Action(() =>
                {
                    // Any code other than success, or a missing response object, runs the error script
                    // in the main window instead of the callback.
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Res.Message.String55566 + Res.Setting.String1 + Res.Message.String19316);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Message.String169800 + ex.ToString());
            }
        }
        public void HTTP_WITH_AUTH_ASYNC(string param, IJavascriptCallback jscb)
        {
            // The method returns before the request starts, and exceptions stay inside the task,
            // where they are logged.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/RedirectServer";
                    HttpResult postResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.success;
                    JObject jData = null;
                    if (postResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(postResult.Html) as JObject;
                        // A body that is not a JSON object becomes null through the as cast, so
                        // the code lookup is skipped and the UI step runs the error script.
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success && jData != null)
                        {
                            jscb.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Res.Message.String102950 + Res.Setting.String1 + Res.Message.String19316);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Message.String169800 + ex.ToString());
                }
            });

        }
    }
}
