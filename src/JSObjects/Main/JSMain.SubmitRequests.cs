/*
 * Sends requests from page script to the server and returns the results to the embedded browser.
 * Each submit method posts the page's JSON on a worker task and reads a result code from the
 * reply. It then switches to the UI thread to either run the page's callback or run a script on
 * the form. PushDataToPage serializes data with the shared date converter and runs it as script on
 * the UI thread.
 */
#region

using System;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.Internals;
using System.Web;
using System.Collections.Concurrent;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using System.Windows.Forms;
using LandaTix.Res;
using MiChatResources;
using System.Management;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading.Tasks;
#endregion

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region public

        /// <summary>
        /// Serialization happens inside the UI-thread delegate, so the caller must not change data
        /// until that delegate has run.
        /// </summary>
        public void PushDataToPage(JObject data)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                parentForm.ExecuteJavascript("" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + "");
            });
        }

        /// <summary>
        /// Returns at once; the HTTP call runs on a thread-pool task, so the browser thread that
        /// invoked this is not blocked.
        /// </summary>
        public void SubmitRequest(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Starting at error sends three cases to the failure branch: a non-OK status,
                    // a body that is not a JSON object, and a non-success code.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The as cast yields null when the reply parses to an array or scalar,
                        // which leaves code at error.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // jData is non-null here, because code can only be success after the
                            // null check above.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[""], Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("" + Setting.String1 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // An exception thrown before the UI switch is only logged, so neither the
                    // callback nor the failure script runs.
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Follows the same flow as SubmitRequest, but on success it passes nothing to the callback
        /// and then updates the visitor item.
        /// </summary>
        public void SubmitVisitorRequest(string param, string visitorid, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync();
                            // ExecuteAsync does not wait for the page script, so this update may
                            // run before the callback finishes.
                            UpdateVisitorItem(visitorid);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("" + Setting.String1 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }

        #endregion public
    }
}
