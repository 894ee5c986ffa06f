/*
 * Handles a page request to pick and send files in a one-to-one session. It reads sessionID from
 * the JSON, looks up the cached session, and then shows a multi-select file dialog on the UI
 * thread. The selection is rejected with a tip to the page if there are more than five files or
 * any file is too large. Otherwise each file goes to the photo, video or generic file sender based
 * on its extension.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 选择并发送一对一图片、视频或文件
        /// </summary>
        public void showSingleFileDialog(string json, int isnote)
        {
            try
            {
                // Input such as the literal "null" deserializes to null, so the method returns
                // without doing anything.
                var jObject = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(json);
                if (jObject == null) return;
                string sessionID = (string) CheckData.Check_String(jObject["sessionID"]);

                // A missing session id or uncached session ends the call silently, with no tip
                // shown.
                if (string.IsNullOrEmpty(sessionID)) return;
                var session = SessionCacheManager.GetSessionItem(sessionID);
                if (session == null) return;

                // The dialog is a WinForms control, so it must be created and shown on the UI
                // thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = Public.String12;
                    ofd.Multiselect = true;
                    if (ofd.ShowDialog() != DialogResult.OK) return;
                    string[] files = ofd.FileNames;

                    // Six or more selected files send nothing; the page only shows a tip.
                    if (files.Length > 5)
                    {
                        parentForm.ExecuteJavascript(string.Format("App.showTip('{0}')", Public.String40));
                        return;
                    }

                    for (int i = 0; i < files.Length; i++)
                    {
                        var file = files[i];

                        #region 文件质检

                        var fi = new FileInfo(file);
                        // Images must pass the smaller picture limit, and every file must pass the
                        // general limit; the first failing file stops the whole batch.
                        if (CheckData.IsImage(fi.Extension) && fi.Length > Config.Send_Pic_Size_Max)
                        {
                            parentForm.ExecuteJavascript(string.Format("App.showTip('{0}')", Public.String13));
                            return;
                        }
                        if (fi.Length > Config.Send_File_Size_Max)
                        {
                            parentForm.ExecuteJavascript(string.Format("App.showTip('{0}')", Public.String41));
                            return;
                        }
                        #endregion
                    }

                    // Sending starts only after every file has passed validation.
                    for (int i = 0; i < files.Length; i++)
                    {
                        var file = files[i];
                        // Extensions are checked as image first, then MP4, and anything else is
                        // sent as a file; isnote is passed through unchanged.
                        if (CheckData.IsImage(Path.GetExtension(file)))
                        {
                            sendSinglePhoto(session, file, isnote);
                        }
                        else if (CheckData.IsMP4(Path.GetExtension(file)))
                        {
                            sendSingleVideo(session, file, isnote);
                        }
                        else
                        {
                            sendSingleFile(session, file, isnote);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSMain.showSingleFileDialog.Exception" + ex.ToString());
            }
        }
    }
}
