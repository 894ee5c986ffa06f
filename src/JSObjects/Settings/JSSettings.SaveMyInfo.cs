/*
 * Two JavaScript-facing settings calls each upload one image file as a multipart form post to a
 * server script, with istmp, width and height in the query string, and then answer the page.
 * SaveMyInfo uploads the file whose path is already stored on the parent form in sFilePath, while
 * SaveInfo_ToStaticFile first asks the user to pick a file in an open-file dialog. Both count a
 * reply as successful only when the status is OK, the body parses as a JSON object and its
 * error_code maps to EnumErrorCode.success. On success the named JavaScript callback receives the
 * reply's data member; otherwise the page shows an alert.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置相关的JS接口
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 修改个人资料
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="callback"></param>
        public void SaveMyInfo(int istmp, int width, int height, string callback)
        {
            // Invoke runs the whole body, including the HTTP post, on the form's UI thread, and
            // the caller waits until it finishes.
            this.parentForm.Invoke(new Action(() =>
            {
                bool success = false;
                JObject jData = null;
                try
                {
                    // When no path is stored the list stays empty and the post is still sent, just
                    // without a file part.
                    System.Collections.Generic.List<FormItem> list = new List<FormItem>();

                    //上传头像
                    if (this.parentForm.sFilePath != null && this.parentForm.sFilePath != "")
                    {
                        string fileName = this.parentForm.sFilePath;
                        FormItem item = new FormItem();
                        item.Value = fileName;
                        item.IsFile = true;
                        list.Add(item);
                    }

                    // For example, istmp 1, width 200 and height 100 give ServerURL followed by
                    // /apii/my_info.php?istmp=1&width=200&height=100.
                    string url = Config.ServerURL + "/apii/my_info.php?istmp=" + istmp + "&width=" + width + "&height=" + height;
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(url, list);
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns the error_code token into an int, which is cast to
                            // the enum; any code other than success leaves success false.
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["error_code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // This body already runs on the UI thread, so the JavaScript call here runs at
                    // once.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            parentForm.ExecuteJavascript("Utils.Alert('" + Res.Setting.String52 + "!')");
                        }
                        else
                        {
                            // The callback name is joined with the compact JSON of data, so
                            // callback onSaved with data {"id":5} runs onSaved({"id":5}); a reply
                            // without data passes null.
                            this.parentForm.ExecuteJavascript(callback + '(' + Newtonsoft.Json.JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // An exception skips both the alert and the callback, so the page gets no
                    // answer and the error is only logged.
                    LogHelper.Log("JSSettings.SaveMyInfo：" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 选择并上传二维码图片
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="callback"></param>
        public void SaveInfo_ToStaticFile(int istmp, int width, int height, string callback)
        {
            this.parentForm.Invoke(new Action(() =>
             {
                 System.Windows.Forms.OpenFileDialog ofd = new OpenFileDialog();
                 ofd.Filter = Res.Setting.String17;
                 // Cancelling the dialog returns without any JavaScript call, so the callback
                 // never runs.
                 if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                 {
                     return;
                 }

                 // BeginInvoke on this delegate runs the upload on a thread-pool thread, so the UI
                 // thread is released once the file is chosen; ofd stays reachable through the
                 // closure.
                 new Action(() =>
                 {
                     bool success = false;
                     JObject jData = null;
                     try
                     {
                         System.Collections.Generic.List<FormItem> list = new List<FormItem>();
                         //上传二维码
                         if (ofd.FileName != null && ofd.FileName != "")
                         {
                             string fileName = (string)ofd.FileName;
                             FormItem item = new FormItem();
                             item.Value = fileName;
                             item.IsFile = true;
                             list.Add(item);
                         }
                         string url = Config.ServerURL + "/apii/my_infoqrcode.php?istmp=" + istmp + "&width=" + width + "&height=" + height;
                         HttpResult result = HttpModule.HttpFormPost_WithAuth(url, list);
                         if (result.StatusCode == System.Net.HttpStatusCode.OK)
                         {
                             jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                             if (jData != null)
                             {
                                 EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["error_code"]);
                                 if (code == EnumErrorCode.success)
                                 {
                                     success = true;
                                 }
                             }
                         }
                         // The upload runs off the UI thread here, so this marshals the JavaScript
                         // call back onto it.
                         this.parentForm.InvokeOnUiThreadIfRequired(() =>
                         {
                             if (!success)
                             {
                                 this.parentForm.ExecuteJavascript("Utils.Alert('" + Res.Setting.String52 + "!')");
                             }
                             else
                             {
                                 this.parentForm.ExecuteJavascript(callback + '(' + Newtonsoft.Json.JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                             }
                         });
                     }
                     catch (Exception ex)
                     {
                         // As in SaveMyInfo, a thrown exception leaves the page without either an
                         // alert or a callback.
                         LogHelper.Log("JSSettings.SaveInfo_ToStaticFile：" + ex.ToString());
                     }
                 }).BeginInvoke(null, null);
             }));
        }
    }
}
