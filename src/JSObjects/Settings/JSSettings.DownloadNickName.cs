/*
 * Three browser-callable actions on the settings object: saving a remote image resized to given
 * dimensions, saving a remote file as-is, and posting a nickname change to the server. The two
 * download methods run entirely inside InvokeOnUiThreadIfRequired, because they show a save
 * dialog; the HTTP fetch and file write then happen on that same thread before showTip reports
 * success. ChangeNickName instead sends its request on a thread-pool task and returns to the UI
 * thread only to run the callback or showError. All three share parentForm for thread marshalling
 * and script execution.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 下载头像

        /// <summary>
        /// 下载头像
        /// </summary>
        /// <param name="url"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void HeadImg(string url, int width, int height)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // An empty or null url returns before any dialog is shown.
                if (string.IsNullOrEmpty(url)) return;

                var dialog = new System.Windows.Forms.SaveFileDialog();

                dialog.Filter = Res.Public.String20;

                dialog.FilterIndex = 0;

                dialog.RestoreDirectory = true;

                dialog.Title = Res.Public.String30;

                dialog.FileName = "download";

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // WinForms FilterIndex is 1-based, so this reflects which filter entry the user
                // picked.
                var filterIndex = dialog.FilterIndex;

                var path = dialog.FileName;

                var hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

                var stream = hwr.GetResponse().GetResponseStream();

                Image img = Image.FromStream(stream);

                // The image is stretched to exactly width by height pixels, ignoring its aspect
                // ratio; a zero or negative size makes the Bitmap constructor throw.
                Bitmap bitmap = new Bitmap(width, height);

                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.DrawImage(img, 0, 0, width, height);

                // Picking the first filter entry gives FilterIndex 1 and a JPEG; any other entry,
                // such as 2, gives a PNG, whatever extension the file name has.
                bitmap.Save(path, filterIndex == 1 ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
                img.Dispose();
                stream.Close();

                graphics.Dispose();

                parentForm.ExecuteJavascript("showTip('" + Res.Setting.String29 + "')");
            });
        }
        #endregion

        #region 下载文件
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        public void DownloadFile(string url)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = Res.Public.String20;
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.Title = Res.Public.String30;
                dialog.FileName = "download";

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var path = dialog.FileName;

                var hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                using (var response = hwr.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    // Copies the body in 512-byte chunks until Read returns 0; a 1300-byte body is
                    // written as 512, 512 and 276 bytes.
                    var buffer = new byte[512];
                    int size = stream.Read(buffer, 0, buffer.Length);

                    // The file is created only after the first read succeeds, and File.Create
                    // replaces any existing file at that path.
                    using (var fileStream = System.IO.File.Create(path))
                    {
                        while (size > 0)
                        {
                            fileStream.Write(buffer, 0, size);
                            size = stream.Read(buffer, 0, buffer.Length);
                        }
                    }
                }

                parentForm.ExecuteJavascript("showTip('" + Res.Setting.String29 + "')");
            });
        }
        #endregion

        #region 修改昵称
        /// <summary>
        /// 改变昵称
        /// </summary>
        /// <param name="param"></param>
        public void ChangeNickName(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/user/changenickname";

                    // param must be JSON object text; otherwise Parse throws and the catch below
                    // only logs it.
                    var hr = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.Linq.JObject.Parse(param));

                    // Starting from error means a non-OK status or a body without a success code
                    // ends in showError.
                    var code = EnumErrorCode.error;

                    JObject jo = null;

                    if (hr.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jo = Newtonsoft.Json.Linq.JObject.Parse(hr.Html);

                        if (jo != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jo["code"]);
                        }
                    }

                    // The callback and script calls are marshalled back to the UI thread because
                    // this code runs on a pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync();
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showError('" + Res.Setting.String3 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions are logged only, so the page receives neither the callback nor an
                    // error message.
                    LogHelper.Log("ChangeNickName error: " + ex.ToString());
                }
            });
        }
        #endregion
    }
}
