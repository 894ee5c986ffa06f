/*
 * Lets the page choose a background file and upload it with its playing length, or save a remote
 * image to a local file. Each method shows its dialog on the UI thread through parentForm.Invoke,
 * then does the network work on the calling thread. Results reach the page through
 * parentForm.ExecuteJavascript.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void SelectChangeBgImage(string url, bool istmp, string callback)
        {
            using (var ofd = new System.Windows.Forms.OpenFileDialog())
            {
                ofd.Title = Public.String29;
                ofd.Filter = Public.String30;
                ofd.FilterIndex = 0;
                ofd.RestoreDirectory = true;
                // Cancelling the picker returns with no upload and no page message.
                if ((System.Windows.Forms.DialogResult)parentForm.Invoke(new Func<System.Windows.Forms.DialogResult>(ofd.ShowDialog)) == System.Windows.Forms.DialogResult.OK)
                {
                    var success = false;
                    JObject jData = null;
                    try
                    {
                        var path = ofd.FileName;
                        var encoder = new VAEncoder();
                        var vaFile = new VAFile(path);
                        // The media info fills in vaFile.Duration, which becomes the length query
                        // value.
                        encoder.GetMediaInfo(vaFile);
                        var duration = vaFile.Duration;
                        // The length is rounded up to whole seconds. For example, 12.3 seconds
                        // gives 13, and exactly 12.0 seconds gives 12.
                        int length = (int)Math.Ceiling(duration.TotalSeconds);
                        var items = new List<FormItem>();
                        var fileItem = new FormItem();
                        fileItem.Value = path;
                        fileItem.IsFile = true;
                        items.Add(fileItem);

                        // Concatenating the bool istmp writes "True" or "False" into the query.
                        var response = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/settings/user.php?action=ChangeBgImage&istmp=" + istmp + "&length=" + length, items);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            jData = JsonConvert.DeserializeObject(response.Html) as JObject;
                            if (jData != null)
                            {
                                var ret = CheckData.Check_Int(jData["ret"]);
                                // Success needs a 200 status, a body that parses to a JSON object,
                                // and a ret value equal to the success code.
                                success = ret == (int)EnumErrorCode.success;
                            }
                        }

                        // The page script runs on the UI thread. jData is non-null whenever
                        // success is true.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                // The callback text is joined straight into the script with the
                                // serialized ohterUrl value. A missing key serializes as null.
                                parentForm.ExecuteJavascript(callback + "CALLBACK_OPEN" + JsonConvert.SerializeObject(jData["ohterUrl"], Formatting.None) + "CALLBACK_CLOSE");
                            }
                            else
                            {
                                parentForm.ExecuteJavascript("ALERT_PREFIX" + Res.Setting.String52 + "ALERT_SUFFIX");
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only logged, so the page gets neither the callback nor an
                        // alert.
                        LogHelper.Log("ChangeBgImage失败:" + ex.ToString());
                    }
                }
            }
        }

        public void SaveImgToLocal(string url, CefSharp.IJavascriptCallback callback)
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = Public.String29;
            sfd.FilterIndex = 0;
            sfd.RestoreDirectory = true;
            sfd.Title = Public.String30;
            sfd.FileName = "DEFAULT_FILE_NAME";
            // Cancelling the save dialog returns without downloading anything.
            if ((System.Windows.Forms.DialogResult)parentForm.Invoke(new Func<System.Windows.Forms.DialogResult>(sfd.ShowDialog)) == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = sfd.FileName;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // The response is copied in 512-byte chunks. The loop ends when Read returns 0.
                // File.Create overwrites any existing file at the chosen path.
                using (Stream resStream = request.GetResponse().GetResponseStream())
                {
                    byte[] buffer = new byte[512];
                    int len = resStream.Read(buffer, 0, buffer.Length);
                    using (FileStream output = File.Create(fileName))
                    {
                        while (len > 0)
                        {
                            output.Write(buffer, 0, len);
                            len = resStream.Read(buffer, 0, buffer.Length);
                        }
                        output.Close();
                    }
                    resStream.Close();
                }
                // The saved notice runs only after the whole body has been written. An exception
                // from the request or the write propagates to the caller, and no notice is shown.
                parentForm.ExecuteJavascript("SAVED_ALERT_PREFIX" + Res.Setting.String29 + "ALERT_SUFFIX");
            }
        }
    }
}
