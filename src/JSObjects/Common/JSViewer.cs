/*
 * Bridges page script and the owning FViewer. ready marks the page loaded and pushes the form's
 * ViewerData into the page as JSON, and saveFile asks the user for a target path and then writes
 * either a downloaded http resource or a base64-decoded image there. Both run their work through
 * the form's UI thread and log exceptions instead of throwing them.
 */
using System;
using System.IO;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Common
{

    /// <summary>
    /// 和客户js通信的代理
    /// </summary>
    public class JSViewer
    {
        /// <summary>
        /// Owning form; every member reads or drives state through it.
        /// </summary>
        private FViewer parentForm;

        internal JSViewer(FViewer frm)
        {

            this.parentForm = frm;

        }
        public void ready()
        {
            try
            {
                // Form state and script execution are touched here, so the work is marshalled onto
                // the form's UI thread.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // PageReady is set before the data is pushed, so it is already true by the
                    // time the page receives the data.
                    parentForm.PageReady = true;
                    // Formatting.None keeps the serialized data on one line inside the generated
                    // script call.
                    parentForm.ExecuteJavascript("APIModule.setData(" + Newtonsoft.Json.JsonConvert.SerializeObject(parentForm.ViewerData, Newtonsoft.Json.Formatting.None) + ");");
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("Call JSServer.Ready function Error:" + ex.ToString());

            }
        }
        public void saveFile(string url, int kind)
        {

            try
            {
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    //保存文件

                    System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

                    //设置默认文件名
                    string path = DateTime.Now.ToString(Res.DefaultValue.DateTimeFormatFileNameFormat) + Path.GetExtension(url) ;
                    sfd.FileName = path;
                    // kind 0 and kind 1 pick different dialog filters; any other value returns
                    // before a dialog is shown.
                    if (kind == 0)//文件
                    {
                        sfd.Filter = Res.Public.String11;
                        if (url.StartsWith("http"))
                        {
                            // For kind 0 http URLs, the default name keeps only the timestamp and
                            // drops the URL's extension.
                            sfd.FileName = DateTime.Now.ToString(Res.DefaultValue.DateTimeFormatFileNameFormat) + "";
                        }
                    }
                    else if (kind == 1)//文件
                    {
                        sfd.Filter = Res.Public.String51;
                    }
                    else
                    {
                        return;
                    }
                    sfd.Title = Res.Public.String18;
                    if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)  ///注意，此处一定要手动引入System.Window.Forms空间，否则你如果使用默认的DialogResult会发现没有Ok属性

                    {

                        return;

                    }
                    //获得文件路径 
                    string savefile = sfd.FileName;
                    // Saving runs on a background task so the UI thread is not held; its
                    // exceptions are caught inside, since the outer catch cannot see them.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            // URLs starting with http are downloaded; anything else is decoded as
                            // a base64 image.
                            if (url.StartsWith("http"))
                            {

                                DownLoadFile.DownloadFile(savefile, url);
                            }
                            else
                            {
                                System.Drawing.Image fileimage = CImageLibrary.FromBase64(url);
                                fileimage.Save(savefile);

                            }

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("Call JSServer.saveFile function Error:" + ex.ToString());
                        }
                    });
                });


            }
            catch (Exception ex)
            {
                LogHelper.Log("Call JSServer.saveFile function Error:" + ex.ToString());
            }


        }
    }
}
