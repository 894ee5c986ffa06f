/*
 * Exports a chat list to a text file the user chooses. The method shows a save dialog on the UI
 * thread, then hands the rest to a background delegate. That delegate posts the page's parameters
 * to the server with authentication, reads a file name from the JSON reply, downloads that file
 * and writes it to the chosen path. The page learns of progress and outcome only through scripts
 * run back on the UI thread, and every path after the dialog is accepted ends with the same finish
 * script.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// The param text must be a JSON object. It is parsed once before the dialog, so malformed
        /// text throws there and no dialog opens.
        /// </summary>
        public void ExportChatList(string param)
        {
            // The save dialog is modal UI, so everything up to the background hand-off must run on
            // the form's thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                JObject jsParam = JObject.Parse(param);

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = LandaTix.Res.Setting.String84;
                // The default name joins a resource prefix, the current local time in a resource
                // format pattern, and ".txt".
                sfd.FileName = LandaTix.Res.Main.String65 + DateTime.Now.ToString(LandaTix.Res.AddfriendL.Common.String31) + ".txt";
                // Cancelling ends here, with no request and no script run.
                if (sfd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Invoking the delegate asynchronously moves the blocking HTTP work off the UI
                // thread. No callback is given, so failures surface only through the catch below.
                new Action(() =>
                {
                    try
                    {
                        parentForm.InvokeOnUiThreadIfRequired(() => { parentForm.ExecuteJavascript(LandaTix.Res.Setting.String42); });
                        var url = Config.ServerURL + LandaTix.Res.Main.String66;
                        var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                        // The code starts as error, so a non-OK status or a reply that is not
                        // success reports failure.
                        EnumErrorCode code = EnumErrorCode.error;

                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var json = JObject.Parse(result.Html);
                            if (json != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(json[LandaTix.Res.Main.String67]);

                                if (code == EnumErrorCode.success)
                                {
                                    // If the reply has no "data" object, indexing it throws and
                                    // the catch reports failure.
                                    var filename = CheckData.Check_String(json["data"][LandaTix.Res.Main.String68]);
                                    if (!filename.IsEmpty())
                                    {
                                        // The download URL combines the server, account ID,
                                        // session ID and returned file name through a resource
                                        // format string.
                                        string postURL = string.Format(LandaTix.Res.Chat.String196, Config.ServerURL, Config.AccountID, Config.SID, filename);
                                        var request = WebRequest.Create(postURL);
                                        using (var response = request.GetResponse())
                                        using (var ms = response.GetResponseStream())
                                        {
                                            // The stream is copied in 512-byte chunks until Read
                                            // returns 0. The target file is created even when the
                                            // body is empty.
                                            byte[] buffer = new byte[512];
                                            var bytesRead = ms.Read(buffer, 0, buffer.Length);
                                            using (var file = System.IO.File.Create(sfd.FileName))
                                            {
                                                while (bytesRead > 0)
                                                {
                                                    file.Write(buffer, 0, bytesRead);
                                                    bytesRead = ms.Read(buffer, 0, buffer.Length);
                                                }

                                                file.Close();
                                            }
                                            ms.Close();
                                        }
                                    }
                                    else
                                    {
                                        // An empty file name runs these two scripts and returns
                                        // early, so neither the success nor the failure message is
                                        // shown.
                                        parentForm.InvokeOnUiThreadIfRequired(() =>
                                        {
                                            parentForm.ExecuteJavascript(LandaTix.Res.AddfriendL.Addfriendmessage.String76);
                                            parentForm.ExecuteJavascript("" + LandaTix.Res.Main.String66 + "");
                                        });
                                        return;
                                    }
                                }

                            }

                        }

                        // This is reached after a completed download or any non-success outcome,
                        // and the success message depends only on the parsed code.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code == EnumErrorCode.success)
                            {
                                parentForm.ExecuteJavascript("" + LandaTix.Res.Public.String38 + "");
                            }
                            else
                            {
                                parentForm.ExecuteJavascript("" + LandaTix.Res.Public.String33 + "");
                            }
                            parentForm.ExecuteJavascript(LandaTix.Res.AddfriendL.Addfriendmessage.String76);
                        });
                    }
                    catch (Exception ee)
                    {
                        // Exceptions are logged; the page then gets the failure message and the
                        // finish message.
                        Code.Common.LogHelper.Log(LandaTix.Res.Main.String69 + ee.ToString());
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            parentForm.ExecuteJavascript("" + LandaTix.Res.Public.String33 + "");
                            parentForm.ExecuteJavascript(LandaTix.Res.AddfriendL.Addfriendmessage.String76);
                        });
                    }
                }).BeginInvoke(null, null);
            });
        }
    }
}
