/*
 * Gives the settings page file helpers. They pick a file and upload it as an authenticated form
 * post to an endpoint chosen by istmp, copy files to or from folders the user picks, or make a
 * "_100" preview copy of an image or video. Each method first moves to the settings window thread,
 * where its dialogs run. The uploads share one shape: HTTP 200 with code success sends the compact
 * JSON of "data" to the callback, and any other result calls the page's webThread.reqFail with
 * Setting.String52. The upload variants differ in dialog filter, endpoint and whether the post
 * runs on the window thread.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置
    /// </summary>
    public partial class JSSettings
    {

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="callback"></param>
        public void ChooseFile(int istmp, IJavascriptCallback callback)
        {
            // Cancelling the dialog ends the call with neither a callback nor reqFail.
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var ofd = new OpenFileDialog();
                ofd.Filter = Setting.String17;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The upload runs through Action.BeginInvoke, off the window thread, so the
                    // window stays responsive during the post. The result is marshalled back
                    // before the page is answered.
                    new Action(() =>
                    {
                        try
                        {
                            //文件url
                            string url = ofd.FileName;
                            //服务器返回内容
                            bool success;
                            JObject jData;
                            // istmp is appended to the path itself, so istmp 1 posts to
                            // ".../upload_avatar1". It selects the endpoint and is not a query
                            // value.
                            string server = Config.ServerURL + "/setting/setting/upload_avatar" + istmp.ToString();
                            List<FormItem> list = new List<FormItem>();
                            list.Add(new FormItem()
                            {
                                Value = url,
                                IsFile = true,
                            });
                            HttpResult result = HttpModule.HttpFormPost_WithAuth(server, list);
                            bool isok = result.StatusCode == HttpStatusCode.OK;
                            if (isok)
                            {
                                // The "as JObject" cast gives null for JSON that is not an object,
                                // and that is treated as failure.
                                jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                                if (jData != null)
                                {
                                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                                    success = code == EnumErrorCode.success;
                                }
                                else
                                {
                                    success = false;
                                }
                            }
                            else
                            {
                                success = false;
                                jData = null;
                            }
                            this.parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                if (success)
                                {
                                    // The callback receives "data" as compact JSON text. A missing
                                    // "data" arrives as "null".
                                    callback.ExecuteAsync(JsonConvert.SerializeObject(jData[("data")], Formatting.None));
                                }
                                else
                                {
                                    // Failure goes to the page's global webThread.reqFail, not to
                                    // the callback.
                                    this.parentForm.ExecuteJavascript(("webThread.reqFail(\"") + Setting.String52 + ("\");"));
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // After an exception the page gets neither the callback nor reqFail,
                            // only the log entry.
                            LogHelper.Log(("请求服务器异常:") + (ex.ToString()));
                        }
                    }).BeginInvoke(null, null);
                }
            });
        }

        /// <summary>
        /// 选择文件(1聊天文件2聊天音频)
        /// </summary>
        /// <param name="callback"></param>
        public void ChooseFile1(int istmp, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var ofd = new OpenFileDialog();
                // Unlike ChooseFile, the post here runs inside the window-thread delegate, so the
                // window waits for the upload to finish.
                ofd.Filter = "图片文件(*.bmp,*.jpg,*.png)|*.bmp;*.jpg;*.jpeg;*.png";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    //文件url
                    string url = ofd.FileName;
                    try
                    {
                        //服务器返回内容
                        bool success;
                        JObject jData;
                        List<FormItem> list = new List<FormItem>();
                        list.Add(new FormItem()
                        {
                            Value = url,
                            IsFile = true,
                        });
                        // istmp is appended to the path, so istmp 2 posts to
                        // "/api/info/chatupload2".
                        string server = Config.ServerURL + "/api/info/chatupload" + istmp.ToString();
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(server, list);
                        bool isok = result.StatusCode == HttpStatusCode.OK;
                        if (isok)
                        {
                            // A direct cast is used here, so a body that is JSON but not an object
                            // throws InvalidCastException. That exception is caught and logged.
                            jData = (JObject)JsonConvert.DeserializeObject(result.Html);
                            if (jData != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                                success = code == EnumErrorCode.success;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                            jData = null;
                        }

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                callback.ExecuteAsync(JsonConvert.SerializeObject(jData[("data")], Formatting.None));
                            }
                            else
                            {
                                this.parentForm.ExecuteJavascript(("webThread.reqFail(\"") + Setting.String52 + ("\");"));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(("请求服务器异常:") + (ex.ToString()));
                    }
                }
            });
        }
        
        public void ChooseFile6(int istmp, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var ofd = new OpenFileDialog();
                // Same flow and endpoint as ChooseFile1. Only the filter differs, and it accepts
                // any file.
                ofd.Filter =
                    "所有文件(*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    //文件url
                    string url = ofd.FileName;
                    try
                    {
                        //服务器返回内容
                        bool success;
                        JObject jData;
                        List<FormItem> list = new List<FormItem>();
                        list.Add(new FormItem()
                        {
                            Value = url,
                            IsFile = true,
                        });
                        string server = Config.ServerURL + "/api/info/chatupload" + istmp.ToString();
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(server, list);
                        bool isok = result.StatusCode == HttpStatusCode.OK;
                        if (isok)
                        {
                            jData = (JObject)JsonConvert.DeserializeObject(result.Html);
                            if (jData != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                                success = code == EnumErrorCode.success;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                            jData = null;
                        }

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                callback.ExecuteAsync(JsonConvert.SerializeObject(jData[("data")], Formatting.None));
                            }
                            else
                            {
                                this.parentForm.ExecuteJavascript(("webThread.reqFail(\"") + Setting.String52 + ("\");"));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(("请求服务器异常:") + (ex.ToString()));
                    }
                }
            });
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="callback"></param>
        public void ChooseFile2(int istmp, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var ofd = new OpenFileDialog();
                // Same flow and endpoint as ChooseFile1, limited to mp3 and wav files.
                ofd.Filter = "音频文件(*.mp3,*.wav)|*.mp3;*.wav";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    //文件url
                    string url = ofd.FileName;
                    try
                    {
                        //服务器返回内容
                        bool success;
                        JObject jData;
                        List<FormItem> list = new List<FormItem>();
                        list.Add(new FormItem()
                        {
                            Value = url,
                            IsFile = true,
                        });
                        string server = Config.ServerURL + "/api/info/chatupload" + istmp.ToString();
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(server, list);
                        bool isok = result.StatusCode == HttpStatusCode.OK;
                        if (isok)
                        {
                            jData = (JObject)JsonConvert.DeserializeObject(result.Html);
                            if (jData != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                                success = code == EnumErrorCode.success;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                            jData = null;
                        }

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                callback.ExecuteAsync(JsonConvert.SerializeObject(jData[("data")], Formatting.None));
                            }
                            else
                            {
                                this.parentForm.ExecuteJavascript(("webThread.reqFail(\"") + Setting.String52 + ("\");"));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(("请求服务器异常:") + (ex.ToString()));
                    }
                }
            });
        }

        /// <summary>
        /// 保存录音到本地
        /// </summary>
        /// <param name="callback"></param>
        public void ChooseFile3(string fileName, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // DirectoryInfo is used only for Parent and Name, which works for a file path too.
                // A root path has no Parent, so the next line would throw.
                var directory = new System.IO.DirectoryInfo(fileName);
                var dialog = new FolderBrowserDialog();
                dialog.Description = "请选择oke文件保存文件";
                dialog.SelectedPath = directory.Parent.FullName;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The copy goes to the chosen folder plus the original name and overwrites an
                    // existing file. The callback is never run.
                    File.Copy(fileName, dialog.SelectedPath + "/" + directory.Name, true);
                }
            });
        }

        public void ChooseFile4(IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var dialog = new FolderBrowserDialog();
                dialog.Description = "请选择oke文件保存路径";
                // code is 200 when the user confirms and 0 otherwise. data always carries
                // SelectedPath, for example {"code":200,"data":"D:\\out"}.
                int isok = 0;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    isok = 200;
                }
                callback.ExecuteAsync(JsonConvert.SerializeObject(new JObject()
                {
                    { "code", isok },
                    { "data", dialog.SelectedPath }
                }, Formatting.None));
            });
        }

        public void ChooseFile5(string filePath, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = "所有文件|*.*";
                dialog.Multiselect = false;
                int isok = 0;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // filePath is the destination: the chosen file is copied over it. The callback
                    // then receives code 200 with filePath, or code 0 with the same path on
                    // cancel.
                    System.IO.File.Copy(dialog.FileName, filePath, true);
                    isok = 200;
                }
                callback.ExecuteAsync(JsonConvert.SerializeObject(new JObject()
                {
                    { "code", isok },
                    { "data", filePath }
                }, Formatting.None));
            });
        }
        /// <summary>
        /// 自动压缩图片和外链视频资源 
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="callback"></param>
        public void ChooseFile8(string filePath, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                int isok = 0;
                // Extensions are removed with Replace anywhere in the path, not only at its end.
                // Because the branches test Contains in order, a path containing ".png" anywhere
                // takes the PNG branch. For example, "C:/p/a.jpg" becomes the base "C:/p/a".
                string newFilePath = filePath.Replace(".gif", "").Replace(".jpg", "").Replace(".png", "").Replace(".jpeg", "").Replace(".bmp", "");
                //小图
                if (filePath.Contains(".png"))
                {
                    // Paths containing "/chatupload" or "/bidpic" are returned unchanged, and only
                    // other paths get a derived copy. The test uses "/", so a path written only
                    // with backslashes never matches.
                    if (!filePath.Contains("/chatupload") && !filePath.Contains("/bidpic"))
                    {
                        // PNG and GIF files are copied byte for byte under the _100 name, not
                        // resized.
                        newFilePath = $"{newFilePath}_100.png";
                        System.IO.File.Copy(filePath, newFilePath, true);
                    }
                    else
                        newFilePath = filePath;

                }
                else if (filePath.Contains(".bmp") || filePath.Contains(".jpg") || filePath.Contains(".jpeg"))
                {
                    if (!filePath.Contains("/chatupload") && !filePath.Contains("/bidpic"))
                    {
                        // bmp, jpg and jpeg files are thumbnailed at 100×100 and always named
                        // .bmp, so "C:/p/a.jpg" becomes "C:/p/a_100.bmp".
                        newFilePath = $"{newFilePath}_100.bmp";
                        ImageHelper.makeThumbnail(filePath, newFilePath, 100, 100);
                    }
                    else
                        newFilePath = filePath;
                }
                else if (filePath.Contains(".gif"))
                {
                    if (!filePath.Contains("/chatupload") && !filePath.Contains("/bidpic"))
                    {
                        newFilePath = $"{newFilePath}_100.gif";
                        System.IO.File.Copy(filePath, newFilePath, true);
                    }
                    else
                        newFilePath = filePath;
                }
                else //默认是视频
                {
                    // Everything else is treated as video. The name is built from the unstripped
                    // path with only ".mp4" removed, so "C:/v/clip.mp4" becomes
                    // "C:/v/clip_100.mp4", while "clip.avi" becomes "clip.avi_100.mp4".
                    newFilePath = filePath.Replace(".mp4", "") + $"_100.mp4";
                    if (!filePath.Contains("/chatupload") && !filePath.Contains("/bidpic"))
                        MP4Helper.makeThumbnail(filePath, newFilePath);
                    else
                        newFilePath = filePath;
                }
                // code stays 0 on every path. data carries either the new path or the original
                // one.
                callback.ExecuteAsync(JsonConvert.SerializeObject(new { code = isok, data = newFilePath }, Formatting.None));
            });
        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="callback"></param>
        public void ChooseFile7(string filePath, IJavascriptCallback callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // Same as ChooseFile3: the copy goes to the chosen folder under the original name
                // and overwrites an existing file.
                var directory = new System.IO.DirectoryInfo(filePath);
                var dialog = new FolderBrowserDialog();
                dialog.Description = "请选择oke文件保存文件";
                dialog.SelectedPath = directory.Parent.FullName;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The callback is never run, so the page gets no confirmation of the copy.
                    File.Copy(filePath, dialog.SelectedPath + "/" + directory.Name, true);
                }
            });
        }

    }
}
