/*
 * Lets the embedded page save a server video to a file the user picks. DownloadVideo parses a JSON
 * string and asks for a save path on the UI thread. It then runs the server check and the download
 * in a delegate started with BeginInvoke, so the UI thread does not wait for the transfer. That
 * worker asks the server to check the request, reads a filename from the reply and streams the
 * file to disk. It reports the outcome to the page through ExecuteJavascript calls marshalled back
 * to the UI thread.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        [Obfuscation(Exclude = false)]
        public void DownloadVideo(string param)
        {
            // The dialog must be shown on the UI thread. Here param is parsed only to build the
            // suggested file name from its Consts.Video value; the raw param string is parsed
            // again later as the request body.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                JObject json = JObject.Parse(param);
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = Res.Public.String49;
                sfd.FileName = Res.Main.String65 + CheckData.Check_String(json[Consts.Video]) + ".mp4";
                // Cancelling the dialog returns before any server call or page script runs.
                if (sfd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // BeginInvoke with no callback runs the body on a thread-pool thread and its
                // result is never collected, so errors surface only through the catch below.
                new Action(() =>
                {
                    string url = "";
                    try
                    {
                        EnumErrorCode code = EnumErrorCode.error;
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                // Runs, as a page script, the same resource string that prefixes
                                // the suggested file name; the worker runs it again at each of its
                                // exits.
                                parentForm.ExecuteJavascript(Res.Main.String65);
                            });
                        url = Config.ServerURL + "/video/check";
                        // code stays error unless the reply is HTTP 200 with a body whose
                        // Consts.Value field converts to success. A body that is not JSON throws
                        // into the catch.
                        HttpResult hr = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                        code = EnumErrorCode.error;
                        JObject result = null;
                        if (hr.StatusCode == HttpStatusCode.OK)
                        {
                            result = JObject.Parse(hr.Html);
                            if (result != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(result[Consts.Value]);
                            }
                        }

                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            // result cannot be null here, because success is only set after a
                            // successful parse. A missing "data" object throws into the catch.
                            string fileName = CheckData.Check_String(result["data"]["filename"]);
                            if (fileName.IsEmpty())
                            {
                                parentForm.InvokeOnUiThreadIfRequired(() =>
                                    {
                                        parentForm.ExecuteJavascript(Res.Main.String65);
                                        parentForm.ExecuteJavascript(@"showError(""" + Res.Main.String66 + @""")");
                                    });
                                // Returning here skips the generic result message, so the page
                                // shows only this error.
                                return;
                            }
                            string savePath = sfd.FileName;
                            // The download request carries the account and session values from
                            // Config in its query string, together with the server-supplied
                            // filename.
                            string downloadUrl = string.Format("{0}/video/download?account_id={1}&sid={2}&filename={3}", Config.ServerURL, Config.AccountID, Config.SID, fileName);
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(downloadUrl);
                            using (WebResponse response = request.GetResponse())
                            using (Stream stream = response.GetResponseStream())
                            {
                                // Copies the response in 512-byte chunks until Read returns 0.
                                // File.Create overwrites any existing file at the chosen path, and
                                // an empty response leaves an empty file.
                                byte[] buffer = new byte[512];
                                int size = stream.Read(buffer, 0, buffer.Length);
                                using (FileStream fs = File.Create(savePath))
                                {
                                    while (size > 0)
                                    {
                                        fs.Write(buffer, 0, size);
                                        size = stream.Read(buffer, 0, buffer.Length);
                                    }
                                }
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                // code can be success here only if the file was written without an
                                // exception, since any failure during the download jumps to the
                                // catch.
                                if (code == EnumErrorCode.success)
                                {
                                    parentForm.ExecuteJavascript(@"showError(""" + Res.Public.String38 + @""")");
                                }
                                else
                                {
                                    parentForm.ExecuteJavascript(@"showError(""" + Res.Public.String33 + @""")");
                                }
                                parentForm.ExecuteJavascript(Res.Main.String65);
                            });
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged; the page then gets the failure message and the
                        // finish script.
                        LogHelper.Log("" + ex.ToString());
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                parentForm.ExecuteJavascript(@"showError(""" + Res.Public.String33 + @""")");
                                parentForm.ExecuteJavascript(Res.Main.String65);
                            });
                    }
                }).BeginInvoke(null, null);
            });
        }
    }
}
