/*
 * Handles avatar upload and download requests that the embedded browser page sends as JSON
 * strings. Upload posts the parsed JSON to the server with authentication on a thread-pool task,
 * then either passes the response's data field to the stored callback or shows a failure tip.
 * Download names a save dialog from its JSON, then streams the static avatar URL into the chosen
 * file on a background delegate. Both return to the UI thread through parentForm before touching
 * the page.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Common.Att;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 上传头像文件
        /// </summary>
        public void UploadAvatar(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    var requestParams = JsonConvert.DeserializeObject<JObject>(json);
                    // The JSON literal null deserializes to null, and returning here sends the
                    // page neither the callback nor a tip.
                    if (requestParams == null) return;
                    var requestUrl = Config.ServerURL + "/user/uploadPortrait";
                    var result = HttpModule.HttpPost_WithAuth(requestUrl, requestParams);
                    // success becomes true only when the status is OK, the body parses to a JSON
                    // object and retCode maps to success; a 500 status or an array body shows the
                    // failure tip instead.
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    if (jData != null)
                    {
                        var errorCode = (EnumErrorCode) jData["retCode"].Check_Int();
                        if (errorCode == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    // The callback and the page script are run on the UI thread, where the
                    // captured success and jData are read.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The data field is serialized without indentation and passed as the
                            // callback's only argument.
                            this.callback.ExecuteAsync(new object[]
                                        {JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None)});
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("MiTip.fail('" + Res.Setting.String1 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the page receives no reply.
                    LogHelper.Log("[UploadAvatar]" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 下载头像文件
        /// </summary>
        [Description("下载头像文件")]
        public void DownloadAvatar(string param)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // Parsing runs before the try below, so invalid JSON throws here on the UI thread.
                JObject jsonParams = JObject.Parse(param);
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Res.Setting.String66;
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Title = Res.Public.String30;
                // The suggested name is the filename value followed by the word for avatar.
                saveFileDialog.FileName = CheckData.Check_String(jsonParams["filename"]) + "头像";
                // Cancelling the dialog ends the call before any request is made.
                if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
                Action action = new Action(() =>
                {
                    try
                    {
                        parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(Res.Setting.String70));
                        string cachUrl = "http://" + Config.StaticFileHost + "/avatar";
                        string fileName = saveFileDialog.FileName;
                        // The request uses the fixed avatar path on the static host and does not
                        // use the parameters from the page.
                        HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(cachUrl);
                        using (HttpWebResponse response = (HttpWebResponse) httpWebRequest.GetResponse())
                        using (Stream stream = response.GetResponseStream())
                        using (FileStream fs = File.Create(fileName))
                        {
                            // The copy uses 512-byte chunks until Read returns 0. For example,
                            // 1300 bytes are written as 512, 512 and 276.
                            byte[] bArr = new byte[512];
                            int size = stream.Read(bArr, 0, bArr.Length);
                            while (size > 0)
                            {
                                fs.Write(bArr, 0, size);
                                size = stream.Read(bArr, 0, bArr.Length);
                            }
                            fs.Close();
                            stream.Close();
                        }

                        // The success tip and the second script run only after the whole file has
                        // been written.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            parentForm.ExecuteJavascript("MiTip.success('" + Res.Setting.String67 + "');");
                            parentForm.ExecuteJavascript(Res.Setting.String71);
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failed download is logged but shows no failure tip.
                        LogHelper.Log("[DownData]" + ex.ToString());
                    }
                });
                // BeginInvoke runs the download off the UI thread, so this callback returns
                // without waiting for it.
                action.BeginInvoke(null, null);
            });
        }
    }
}
