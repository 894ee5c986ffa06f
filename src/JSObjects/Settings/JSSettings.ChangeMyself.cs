/*
 * These methods are called from page script, each with the name of a script function to call back.
 * Each one checks whether a JSON reply has a RetCode equal to EnumErrorCode.success. It then
 * switches to the parent form's UI thread and runs script there, either calling the callback with
 * the reply's data or showing an error notification. ChangClientPassword only checks JSON it is
 * handed, while ChangeMyself first posts to the server on a background delegate. UploadImage asks
 * for a file on the UI thread, then uploads it in the background. Exceptions are only logged, so
 * the page gets nothing back.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// No request is made here: the json argument is checked as an already received server
        /// reply.
        /// </summary>
        public void ChangClientPassword(string json, string callback)
        {
            try
            {
                bool success = false;
                JObject jData = JsonConvert.DeserializeObject(json) as JObject;
                if (jData != null)
                {
                    // Any code other than success, or json that does not parse to an object, leads
                    // to the error notification.
                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Config.RetCode]);
                    if (code == EnumErrorCode.success)
                    {
                        success = true;
                    }
                }
                // The success flag and jData are captured by the lambda, which runs on the form's
                // UI thread and is marshalled there if needed.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // The callback name is placed straight into the script, with RetData
                        // serialized compactly as its only argument, e.g. callback "done" and
                        // RetData {"a":1} give done({"a":1}).
                        parentForm.ExecuteJavascript($@"{callback}({JsonConvert.SerializeObject(jData[Config.RetData], Formatting.None)})");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript($"Lobibox.notify('error', {{ size: 'mini', msg: '{LandaTix.Res.Setting.String1}' }})");
                    }
                });
            }
            catch (Exception ex)
            {
                // A parse or script failure is only logged, and the page never gets a callback.
                LogHelper.Log($"改变密码Json数据反序列化失败 Error:{ex.ToString()}");
            }
        }

        /// <summary>
        /// 改变当前客服软件 昵称 性别 个性签名
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void ChangeMyself( string json , string callback)
        {
            // The request runs through BeginInvoke off the calling thread, and EndInvoke is never
            // called, so all errors must be caught by the inner try block.
            new Action(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    // The act parameter is joined with '&', which assumes ServerURL already
                    // carries a query string.
                    string url = Config.ServerURL + "&act=changemyself";
                    // Only an HTTP 200 reply goes on to have its body parsed and its code checked.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Config.RetCode]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript($@"{callback}({JsonConvert.SerializeObject(jData[Config.RetData], Formatting.None)})");
                        }
                        else
                        {
                            // A non-200 status, a body that is not an object, and a non-success
                            // code all show this same message.
                            parentForm.ExecuteJavascript($"Lobibox.notify('error', {{ size: 'mini', msg: '{LandaTix.Res.Setting.String52}' }})");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log($"改变客服软件 昵称 性别 个性签名失败 {ex.ToString()}");
                }
            }).BeginInvoke(null, null);
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="thumb"></param>
        /// <param name="callback"></param>
        public void UploadImage(int istmp, int thumb, string callback)
        {
            // The file dialog is a WinForms control, so it is shown on the UI thread, and only the
            // upload moves to the background.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Res.Setting.String17;
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    // If the dialog is cancelled, no upload happens and no callback is made.
                    return;
                }
                new Action(() =>
                {
                    try
                    {
                        string filePath = ofd.FileName;
                        // Both flags go into the query, e.g. istmp=1 and thumb=0 add
                        // "&istmp=1&thumb=0" to ServerURL.
                        string url = Config.ServerURL + $"&istmp={istmp}&thumb={thumb}";
                        List<FormItem> formItems = new List<FormItem>();
                        FormItem formItem = new FormItem();
                        formItem.Value = filePath;
                        // IsFile marks Value as a path whose file content is sent in the form
                        // post.
                        formItem.IsFile = true;
                        formItems.Add(formItem);

                        HttpResult result = HttpModule.HttpFormPost_WithAuth(url, formItems);
                        bool success = false;
                        JObject jData = null;
                        if (result.StatusCode == HttpStatusCode.OK)
                        {
                            jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                            if (jData != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Config.RetCode]);
                                if (code == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            // The whole reply object is passed, whatever its code; if the status
                            // was not OK or the body was not an object, jData is null and the
                            // callback receives null.
                            parentForm.ExecuteJavascript($@"{callback}({JsonConvert.SerializeObject(jData, Formatting.None)})");
                        });
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log($"上传客服头像图片失败 Error:{ex.ToString()}");
                    }
                }).BeginInvoke(null, null);
            });
        }
    }

}
