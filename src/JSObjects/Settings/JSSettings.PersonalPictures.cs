/*
 * Two page-callable methods move slow work off the UI thread and report back on it. PersonalSave
 * requests settings through GetSystemSettings on a worker task, turns a successful response's
 * setting list into a JSON object and hands it to the page callback. PicturesUpdate shows a file
 * picker on the UI thread, checks the file size, then posts the file from a worker task and
 * returns the server's whole JSON reply. In both, a failed status, a non-object body or a
 * non-success code ends in window.showError, while exceptions are only logged and the callback is
 * then not called.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 基础信息
        /// <summary>
        /// 获取系统设置
        /// </summary>
        /// <param name="callback"></param>
        public void PersonalSave(IJavascriptCallback callback)
        {
            // Runs on a worker thread so the HTTP request does not block the UI; results are
            // marshalled back to the UI thread below.
            Task.Run(() =>
            {
                try
                {
                    JObject data = new JObject();
                    List<object> identity = new List<object>();
                    identity.Add(new
                    {
                        name = ""
                    });
                    identity.Add(new
                    {
                        name = ""
                    });
                    identity.Add(new
                    {
                        name = ""
                    });
                    HttpResult result = GetSystemSettings(identity);
                    JObject jData = null;
                    // Starts as error and only becomes success from a parsed response, so a non-OK
                    // status or a body that is not a JSON object both fall through to the error
                    // branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns the code token into an int, which is cast to the
                            // enum and compared against success.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[ApiDataKeys.Code]);
                            if (code == EnumErrorCode.success)
                            {
                                if (jData[ApiDataKeys.Setting] != null)
                                {
                                    var pSetting = jData[ApiDataKeys.Setting].ToObject<List<ParamItem>>();

                                    data[ApiDataKeys.Setting] = Consts.ParamsToJObject(pSetting);
                                }
                                else
                                {
                                    // A successful response without a setting list still reaches
                                    // the callback, carrying the key with a null value.
                                    data[ApiDataKeys.Setting] = null;
                                }
                            }
                        }
                    }
                    // The callback and ExecuteJavascript are both issued from the UI thread, so
                    // each outcome is sent through the parent form.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript($"window.showError('{Public.String48}')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only logged: when an exception lands here, the callback is not called and no
                    // error is shown.
                    LogHelper.Log("保存设置基础信息错误：" + ex.ToString());
                }
            });
        }
        #endregion
        #region 图片上传
        /// <summary>
        /// 图片上传
        /// </summary>
        /// <param name="thumb"></param>
        /// <param name="istmp"></param>
        /// <param name="callback"></param>
        public void PicturesUpdate(int thumb, int istmp, IJavascriptCallback callback)
        {
            // The file dialog has to run on the UI thread, so the whole picking step is marshalled
            // there first.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    string filename;
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = Setting.String12;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        // Cancelling the dialog returns without calling the callback or showing an
                        // error.
                        return;
                    }
                    filename = dialog.FileName;
                    FileInfo fileInfo = new FileInfo(filename);
                    // Files larger than the configured limit are rejected before any upload; a
                    // file exactly at the limit is accepted.
                    if (fileInfo.Length > Config.Pic_Normal_Size_Max)
                    {
                        parentForm.ExecuteJavascript($"window.showError('{Setting.String73}')");
                        return;
                    }
                    // The upload runs on a worker thread, so its exceptions cannot reach the outer
                    // catch; hence the separate handler inside.
                    Task.Run(() =>
                    {
                        try
                        {
                            // istmp is appended before thumb, each written as plain decimal text.
                            string url = Config.ServerURL + "" + istmp.ToString() + "" + thumb.ToString();
                            List<FormItem> formItems = new List<FormItem>();
                            // A single form item marked as a file and identified by its local
                            // path.
                            formItems.Add(new FormItem
                            {
                                Value = filename,
                                IsFile = true
                            });
                            HttpResult result = HttpModule.HttpFormPost_WithAuth(url, formItems);
                            JObject jData = null;
                            EnumErrorCode code = EnumErrorCode.error;
                            if (result.StatusCode == HttpStatusCode.OK)
                            {
                                jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                                if (jData != null)
                                {
                                    code = (EnumErrorCode)CheckData.Check_Int(jData[ApiDataKeys.Code]);
                                }
                            }
                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                if (code == EnumErrorCode.success)
                                {
                                    // On success the whole response object, not just one field, is
                                    // passed to the page.
                                    callback.ExecuteAsync(jData.ToString(Formatting.None));
                                }
                                else
                                {
                                    parentForm.ExecuteJavascript($"window.showError('{Public.String48}')");
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("图片上传错误：" + ex.ToString());
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Catches failures from the dialog or from reading the file's size on the UI
                    // thread.
                    LogHelper.Log("图片上传错误：" + ex.ToString());
                }
            });
        }
        #endregion
    }
}
