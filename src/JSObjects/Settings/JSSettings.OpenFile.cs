/*
 * Lets page script pick a local file, upload it to the server and get the result back through a
 * JavaScript callback. The dialog runs on the form's UI thread; once the user confirms, the upload
 * runs on a separate asynchronous delegate so the window stays responsive. Each toast and the
 * callback are marshalled back onto the UI thread. If the user cancels or the file is too large,
 * the callback is never invoked.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 选择文件

        /// <summary>
        /// 选择文件
        /// </summary>
        public void OpenFile(int istmp, IJavascriptCallback callback)
        {
            // BeginInvoke queues the dialog onto the UI thread, because the callback may arrive on
            // a browser thread.
            parentForm.BeginInvoke((Action)(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = LandaTix.Res.Setting.String54;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Action.BeginInvoke runs the upload on a pool thread; ofd stays reachable
                    // through the closure for FileName and SafeFileName.
                    new Action(() =>
                    {
                        try
                        {
                            // Starting at error means a non-OK status, an unparsable body or a
                            // missing field all end in the failure toast.
                            EnumErrorCode code = EnumErrorCode.error;
                            JObject jData=null;
                            string oname;
                            // istmp is passed through unchanged as a query value.
                            string api = Config.ServerURL + "/v1/file/upload?istmp=" + istmp.ToString();
                            string fpath = ofd.FileName;
                            FileInfo fileInfo = new FileInfo(fpath);
                            if (fileInfo.Length > Config.MP4_Size_Max)
                            {
                                parentForm.InvokeOnUiThreadIfRequired(() =>
                                {
                                    // Dividing by 1048576 turns the byte limit into megabytes for
                                    // the message, e.g. 104857600 shows as 100.
                                    parentForm.ToastError(string.Format(LandaTix.Res.Setting.String65, Config.MP4_Size_Max / 1048576L));
                                });
                                return;
                            }

                            List<FormItem> items = new List<FormItem>();
                            FormItem item1 = new FormItem()
                            {
                                Value = fpath,
                                IsFile = true
                            };
                            items.Add(item1);
                            HttpResult result = HttpModule.HttpFormPost_WithAuth(api, items);
                            oname = ofd.SafeFileName;
                            if (result.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                // The `as` cast gives null when the body is valid JSON but not an
                                // object, such as an array, so code keeps its error value.
                                jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                                if (jData != null)
                                {
                                    code =(EnumErrorCode)CheckData.Check_Int(jData[Res.Common.String296]);
                                }
                            }

                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                if (code == EnumErrorCode.success)
                                {
                                    // jData is non-null here, because code only becomes success
                                    // after the null check passed.
                                    callback.ExecuteAsync(JsonConvert.SerializeObject(new
                                    {
                                        fname = jData[Res.Common.String297],
                                        oname = oname
                                    }));
                                }
                                else
                                {
                                    parentForm.ToastError(Res.Setting.String52);
                                }
                            });
                        }
                        catch (Exception e)
                        {
                            // After an exception, the failure toast is shown.
                            LogHelper.Log(Res.Common.String298 + e.ToString());
                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                parentForm.ToastError(Res.Setting.String52);
                            });
                        }
                    }).BeginInvoke(null, null);
                }
            }));

        }

        #endregion
    }

}
