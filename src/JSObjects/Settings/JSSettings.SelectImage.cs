/*
 * Lets the page pick an image file, shrinks it if it is too large, uploads it to the server and
 * hands the server's reply data back to the page. The file dialog runs on the form's UI thread,
 * then the size check, resize and authenticated form post run in a delegate started with
 * BeginInvoke, away from the UI thread. Results go back through the UI thread, either to the
 * JavaScript callback on success or to a page failure script. Exceptions in the upload stage are
 * only logged.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 选择图片
        /// </summary>
        public void SelectImage(string istmp, string isthumb, IJavascriptCallback callback)
        {
            // The dialog is shown on the form's UI thread and this returns at once, so the result
            // reaches the page only through the callback or a page script.
            parentForm.BeginInvoke(new Action(()=> {
                OpenFileDialog ofd = new OpenFileDialog();

                ofd.Filter = Res.Setting.String17 ;
                
                // ShowDialog blocks until the dialog closes, and any result other than OK ends the
                // call with no reply to the page.
                if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(ofd.ShowDialog)) == System.Windows.Forms.DialogResult.OK)
                {
                    // The upload runs in a delegate started with BeginInvoke, so the UI thread is
                    // not held while the file is resized and posted.
                    new Action(() =>
                    {
                        try
                        {
                            string path = (string)ofd.FileName;

                            var size = CImageLibrary.GetImageSize(path);

                            FileInfo fi = new FileInfo(path);

                            // A file is resized when it is over the configured byte limit or
                            // either side exceeds 1500 pixels; for example, a 2000x1000 image is
                            // resized even if it is small on disk.
                            if (fi.Length > Config.Send_Pic_Size_Max || size.Width > 1500 || size.Height > 1500)
                            {
                                string imgSavePath = Path.Combine(Config.CacheImageDir, Res.Setting.String52 + Path.GetFileName(path));

                                if (CImageLibrary.GetThumbnail(path, imgSavePath, 800, 1024))
                                {
                                    path = imgSavePath;
                                }
                                else
                                {
                                    parentForm.InvokeOnUiThreadIfRequired(() =>
                                    {
                                        parentForm.ExecuteJavascript("SendSettingImageFail('" + Res.Public.String33 + "')");
                                    });
                                    // A failed resize stops here, so nothing is uploaded and the
                                    // callback is never called.
                                    return;
                                }
                            }

                            // istmp and isthumb are placed into the query string exactly as the
                            // page passed them.
                            string url = Config.ServerURL + "/mapp/appapi.aspx?action=sendpic2files&istmp=" + istmp + "&isthumb=" + isthumb;

                            List<FormItem> items = new List<FormItem>();

                            FormItem item = new FormItem();
                            item.Value = path;
                            item.IsFile = true;

                            items.Add(item);

                            HttpResult hr = HttpModule.HttpFormPost_WithAuth(url, items);

                            // The code starts as error, so a non-OK status, a reply that is not a
                            // JSON object, or a missing code all take the failure branch.
                            EnumErrorCode code = EnumErrorCode.error;
                            JObject jData = null;

                            if (hr.StatusCode == HttpStatusCode.OK)
                            {
                                jData = JsonConvert.DeserializeObject(hr.Html) as JObject;

                                if (jData != null)
                                {
                                    code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                                }
                            }

                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                if (code == EnumErrorCode.success)
                                {
                                    // Only the reply's data field is passed to the callback,
                                    // serialized as compact JSON.
                                    callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None));
                                }
                                else
                                {
                                    parentForm.ExecuteJavascript("SaveSetFail('" + Res.Setting.String52 + "')");
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // An exception is only logged, so the page gets neither the callback
                            // nor a failure script.
                            LogHelper.Log(Res.Setting.String53 + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }));
        }
    }
}
