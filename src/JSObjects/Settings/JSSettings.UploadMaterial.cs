/*
 * Lets page script pick media and get the result back through a named JavaScript callback. Upload
 * shows a file dialog on the form's UI thread, then posts the chosen file with authentication on
 * an asynchronous delegate. It calls the callback with the response's "obj" only when the status
 * is OK and errcode is 0. OpenMaterialList parses its JSON arguments off the UI thread and shows a
 * modal material picker on the UI thread. It then passes the picker's MediaContent, reparsed as
 * JSON, to the callback. Failures are logged, never reported to the page.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置
    /// </summary>
    public partial class JSSettings
    {     
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="istmp">图片是否临时</param>
        /// <param name="thumb">是否创建缩略图</param>
        public void Upload(int istmp, int thumb, string callback)
        {
            // BeginInvoke queues the dialog on the UI thread and returns at once, so the script
            // call does not wait for the user.
            parentForm.BeginInvoke(new Action(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Setting.String12;
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;

                // The upload runs through the delegate's BeginInvoke so the UI thread stays
                // responsive during the HTTP post.
                new Action(() =>
                {
                    try
                    {
                        var html = (string)ofd.FileName;
                        List<FormItem> list = new List<FormItem>();
                        FormItem item = new FormItem();
                        item.Value = html;
                        item.IsFile = true;
                        list.Add(item);

                        // For example, istmp 1 and thumb 0 give
                        // "/api/Attachment/Upload?istmp=1&thumb=0".
                        string url = Config.ServerURL + "/api/Attachment/Upload?istmp=" + istmp + "&thumb=" + thumb;
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(url, list);

                        JObject jData = null;
                        // Any non-OK status ends quietly without calling the callback.
                        bool b = result.StatusCode == System.Net.HttpStatusCode.OK;
                        if (b)
                        {
                            jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                            parentForm.InvokeOnUiThreadIfRequired(() =>
                                {
                                    // A nonzero errcode also skips the callback; obj is serialized
                                    // unindented so it can be inlined as a single script argument.
                                    if (CheckData.Check_Int(jData["errcode"]) == 0)
                                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["obj"], Formatting.None) + ")");
                                });
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("JSSettings Upload:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            }));
        }

        /// <summary>
        /// 打开素材列表
        /// </summary>
        public void OpenMaterialList(string json, string callback)
        {
            new Action(() =>
            {
                try
                {
                    var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(json);
                    // JSON that deserializes to null ends here with no callback.
                    if (null == obj)
                    {

                        return;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        LandaTix.Forms.frmWeAppShareMaterial frmmp = new LandaTix.Forms.frmWeAppShareMaterial();
                        frmmp.AppID = LandaTix.Code.Common.CheckData.Check_String(obj["appid"]);
                        frmmp.Media_type = LandaTix.Code.Common.CheckData.Check_Int(obj["media_type"]);
                        frmmp.Multiple = LandaTix.Code.Common.CheckData.Check_Int(obj["multiple"]);

                        // If the picker is cancelled, the callback is never called.
                        if (frmmp.ShowDialog() != System.Windows.Forms.DialogResult.OK) //打开模态的选择文件对话框
                            return;

                        // The parent may have closed while the modal picker was open, so its
                        // handle is checked before BeginInvoke.
                        if (!this.parentForm.IsHandleCreated || this.parentForm.IsDisposed)
                            return;

                        this.parentForm.BeginInvoke(new Action(() =>
                        {
                            // If MediaContent parses to null, the ?. yields null and the script
                            // becomes "callback()".
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.DeserializeObject(frmmp.MediaContent)?.ToString() + ")");
                        }));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings OpenMaterialList:" + ex.ToString());
                }
            }).BeginInvoke(null, null);
        }
    }
}
