/*
 * Connects calls from the browser page's JavaScript to authenticated server requests and to a
 * local file picker. getYSTN and GetDepts each post to a server endpoint, parse the JSON reply and
 * read its code field. Then, on the UI thread, they either return data through the JavaScript
 * callback or show an error prompt in the page. uploadFiles looks up a session named in its JSON
 * argument, lets the user pick files, checks their count and size, and hands each file to
 * sendSinglePhoto. Exceptions raised in the try blocks are logged, not rethrown.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// param must be a JSON object string, because JObject.Parse throws on anything else and
        /// the page then gets only a log entry.
        /// </summary>
        public void getYSTN(string param, IJavascriptCallback callback)
        {
            try
            {
                parentForm.InvokeOnUiThreadIfRequired(() => 
                {
                    // The page's loading indicator is cleared before the request starts, so it is
                    // removed whatever the outcome.
                    parentForm.ExecuteJavascript($"remove_loading('{Public.String21}')");
                });

                string requestURL = Config.ServerURL + "/OtherAction/GetODNSTN";

                HttpResult html = HttpModule.HttpPost_WithAuth(requestURL, JObject.Parse(param));
                // Starts as error, so a non-OK HTTP status leaves code unchanged and leads to the
                // error prompt below.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool success = html.StatusCode == System.Net.HttpStatusCode.OK;
                if (success)
                {
                    jData = JObject.Parse(html.Html);
                }
                else
                {
                    jData = null;
                }

                if (jData != null)
                {
                    // The reply's code field is cast to EnumErrorCode, and only a value equal to
                    // success returns data to the page.
                    code = (EnumErrorCode)CheckData.Check_Int(jData[JCode.Code]);
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Only the reply's data member is returned here, whereas GetDepts returns
                        // the whole reply.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[JKey.Data], Formatting.None));
                        return;
                    }

                    parentForm.ExecuteJavascript($"show_update('{Public.String33}','{Public.String19}');");
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log($"{Public.String20}{ex.ToString()}");
            }
        }

        /// <summary>
        /// Returns without any prompt when the JSON is null, the session field is empty, or the
        /// session cannot be found in the cache.
        /// </summary>
        public void uploadFiles(string json, int isnote)
        {
            try
            {
                JObject args = JsonConvert.DeserializeObject<JObject>(json);
                if (args == null)
                {
                    return;
                }

                string strSession = (string)CheckData.Check_String(args[JKey_Main.Session]);
                if (string.IsNullOrEmpty(strSession))
                {
                    return;
                }

                SessionItem session = SessionCacheManager.GetSessionItem(strSession);
                if (session == null)
                {
                    return;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = Public.String39;
                    dialog.Multiselect = true;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    string[] fileNames = dialog.FileNames;
                    // More than five selected files are rejected with a prompt before any size
                    // check, and nothing is sent.
                    if (fileNames.Length > 5)
                    {
                        parentForm.ExecuteJavascript($"show_update('{Public.String40}','{Public.String19}');");
                        return;
                    }

                    string[] array2 = fileNames;
                    // Every size is checked before any file is sent, so one oversized file stops
                    // the whole batch. For example, with three files where only the third exceeds
                    // Config.Send_Pic_Size_Max, none are sent.
                    for (int i = 0; i < array2.Length; i++)
                    {
                        string path = array2[i];
                        if (new FileInfo(path).Length > Config.Send_Pic_Size_Max)
                        {
                            parentForm.ExecuteJavascript($"show_update('{Public.String13}','{Public.String19}');");
                            return;
                        }
                    }

                    string[] array3 = fileNames;
                    for (int j = 0; j < array3.Length; j++)
                    {
                        string path = array3[j];
                        // Files are sent one by one in the dialog's order, and isnote is passed
                        // through unchanged.
                        sendSinglePhoto(session, path, isnote);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log($"{Public.String20}{ex.ToString()}");
            }
        }

        public void GetDepts(string param, IJavascriptCallback callback)
        {
            try
            {
                string requestURL = Config.ServerURL + "/OtherAction/ConfigDepts";

                // The endpoint is called with no request body.
                HttpResult html = HttpModule.HttpPost_WithAuth(requestURL, null);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool success = html.StatusCode == System.Net.HttpStatusCode.OK;
                if (success)
                {
                    jData = JObject.Parse(html.Html);
                }
                else
                {
                    jData = null;
                }

                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData[JCode.Code]);
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                        return;
                    }

                    // When the status was not OK, jData is null, so the null-conditional gives
                    // only the prefix instead of throwing.
                    string message = $"{Public.String33}{jData?[JCode.Message]}";
                    // JsonConvert.ToString with a single-quote delimiter escapes the message into
                    // a quoted JavaScript string, so quotes in server text cannot break the
                    // script.
                    parentForm.ExecuteJavascript($"show_update({JsonConvert.ToString(message, '\'')},'{Public.String19}');");
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log($"{Public.String20}{ex.ToString()}");
            }
        }
    }
}
