/*
 * Holds JSMain handlers that the embedded browser page calls: saving an image to a user-chosen
 * file, copying an image or reply text to the clipboard, fetching parsed chat-history detail, and
 * opening the customer view. Dialogs and clipboard work run on parentForm's thread, while
 * downloads, decoding and API calls run in Task.Run. Failures inside those tasks are logged, not
 * thrown. An image comes either from a base64 string decoded by CImageLibrary or from a local file
 * or download, depending on whether the url starts with Res.Public.String11.
 */
using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using CefSharp.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Models;
using LandaTix.Code.Enums;
using LandaTix.Code.Common;
using LandaTix.Forms;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        //复制图片到文件夹
        public void CopyImgToFile(int contenttype, string url, string name)
        {
            SaveFileDialog sf = new SaveFileDialog();
            sf.FileName = string.Empty;
            var date = DateTime.Now;
            // The default name is a 14-digit timestamp plus the url's extension, so a url ending
            // in ".png" yields fourteen digits followed by ".png".
            var filename = date.ToString("yyyyMMddHHmmss") + System.IO.Path.GetExtension(url);
            // contenttype picks the dialog filter; only 1, 2, 4 and 5 are handled, and any other
            // value returns before a dialog is shown.
            if (contenttype == 1)
            {
                sf.Filter = Res.Public.String11;
                // For urls with this prefix, the url's own extension is dropped and the timestamp
                // is suffixed with Res.Public.String12 instead.
                if (url.StartsWith(Res.Public.String11))
                {
                    date = DateTime.Now;
                    filename = date.ToString("yyyyMMddHHmmss") + Res.Public.String12;
                }
            }
            else if (contenttype == 4)
            {
                sf.Filter = Res.Public.String29;
            }
            else if (contenttype == 5)
            {
                sf.Filter = Res.Public.String51;
            }
            else if (contenttype == 2)
            {
                sf.Filter = Res.Public.String12;
                // Type 2 uses the caller's name when it is non-empty, otherwise it keeps the
                // timestamp name.
                if (!string.IsNullOrEmpty(name))
                {
                    filename = name;
                }
            }
            else
            {
                return;
            }
            sf.Title = Res.Public.String18;
            sf.FileName = filename;
            // Invoke runs ShowDialog on the form's thread and blocks this call until the user
            // closes the dialog; any result other than OK does nothing.
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(sf.ShowDialog)) == DialogResult.OK)
            {
                // The chosen path is captured before the task starts, because the save or download
                // finishes after this method has returned and its errors are only logged.
                var savefile = sf.FileName;
                Task.Run(() => {
                    try
                    {
                        if (url.StartsWith(Res.Public.String11))
                        {
                            Image image = (Image)CImageLibrary.FromBase64(url);
                            image.Save(savefile);
                        }
                        else
                        {
                            DownLoadFile.DownloadFile(savefile, url);
                        }
                    }
                    catch(Exception ex)
                    {
                        LogHelper.Log(Res.Public.String16 + ex.ToString());
                    }
                });
            }
        }


        //复制图片到剪切板
        public void SetImageToClipbord(string url)
        {
            try
            {
                Image image = null;
                if (url.StartsWith(Res.Public.String11))
                {
                    image = (Image)CImageLibrary.FromBase64(url);
                }
                else
                {
                    // An existing local path is read directly; anything else is downloaded, and
                    // the result is cast to a byte array.
                    var bs = System.IO.File.Exists(url) ? System.IO.File.ReadAllBytes(url) : (byte[])DownLoadFile.DownloadFile(url);
                    image = Image.FromStream(new System.IO.MemoryStream(bs)); 
                }
                // Clipboard access is done on the form's thread, and only when decoding produced
                // an image.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if(image!=null)
                        Clipboard.SetImage(image);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Public.String16 + ex.ToString());
            }
        }

        /// <summary>
        /// 快捷回复复制
        /// </summary>
        /// <param name="item"></param>
        public void FastreplyCopyClick(FastreplyItem item)
        {
            parentForm.InvokeOnUiThreadIfRequired(() => {
                // The reply's HTML content is reduced to plain text before it is placed on the
                // clipboard.
                Clipboard.SetDataObject(CheckData.HtmlToText(item.content));
            });
        }

        /// <summary>
        /// 对话记录,点击查看更多
        /// </summary>
        /// <param name="html"></param>
        public void ChathistoryMoreClick(string html)
        {
            var s = Server.GetService<ChathistoryService>();
            Task.Run(async () =>
            {
                var result = await ChathistoryApi.ApiMessageParse(html);
                EnumErrorCode code = EnumErrorCode.DefaultError;
                JObject data = null;
                if (result.isSuccessStatusCode)
                {
                    code = result.Code;
                    data = result.Data;
                }
                else
                {
                    // On a non-success HTTP status, the page gets BadNetWork and an object with an
                    // empty message, so moreDetail always receives an object.
                    code = EnumErrorCode.BadNetWork;
                    data = JObject.Parse("{\"message\":\"\"}");
                }
                // The enum code is quoted as its name, and data is embedded as a JSON literal in
                // the second argument.
                parentForm.ExecuteJavascript($"MiChat.chathistory.moreDetail('{code}',{JsonConvert.SerializeObject(data)});");
            }); 
        }
        /// <summary>
        /// 点击客户信息
        /// </summary>
        public void OpenCustomerView()
        {
            Task.Run(() => {
                try
                {
                    parentForm.ExecuteJavascript($"MiChat.customerview.open();");
                }
                catch(Exception ex)
                {
                    // Script failures are logged with the method name and message only.
                    LogHelper.Log($"FMain.OpenCustomerView();Message:{ex.Message}");
                }
            });
        }
    }
}
