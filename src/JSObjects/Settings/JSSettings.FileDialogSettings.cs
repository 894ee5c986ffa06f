/*
 * Two methods called from page script. One picks a file through a dialog, enforces a size limit
 * and uploads it in the background. The other forwards a JSON array of settings to the
 * SaveSystemSettings overload that takes a list. Both read a status code from the response's
 * Public.String102 field, defaulting to EnumErrorCode.error, and deliver results on parentForm's
 * UI thread. Exceptions are logged, not propagated.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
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
    /// <summary>
    /// 设置页面
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 选取文件
        /// </summary>
        public void TAILfileDialog(bool istmp, bool thumb, IJavascriptCallback callback)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = Setting.String17;
                string filename = "";
                // Invoke runs ShowDialog on the thread that owns parentForm and blocks until the
                // dialog closes. On cancel the method returns without ever invoking callback.
                if ((DialogResult)this.parentForm.Invoke(new Func<DialogResult>(openFileDialog1.ShowDialog)) != DialogResult.OK)
                {
                    return;
                }
                filename = openFileDialog1.FileName;
                FileInfo size = new FileInfo(filename);
                // Strictly greater: a file exactly Config.Pic_Normal_Size_Max bytes long is still
                // accepted.
                bool flag = size.Length > Config.Pic_Normal_Size_Max;
                if (flag)
                {
                    string content = Setting.String73;
                    this.parentForm.ExecuteJavascript(Public.String33 + content + Public.String32);
                    return;
                }
                // The upload runs on the thread pool, so the caller returns at once. Exceptions
                // thrown inside reach only the inner catch, never the outer one.
                Task.Run(delegate ()
                {
                    try
                    {
                        // bool.ToString yields "True"/"False". With istmp true and thumb false,
                        // the URL becomes ServerURL + String80 + "True" + String79 + "False".
                        string text4 = Config.ServerURL + Res.Public.String80 + istmp.ToString() + Res.Public.String79 + thumb.ToString();
                        List<FormItem> list3 = new List<FormItem>();
                        list3.Add(new FormItem
                        {
                            Value = filename,
                            IsFile = true
                        });
                        HttpResult httpResult2 = HttpModule.HttpFormPost_WithAuth(text4, list3);
                        JObject jData = null;
                        // Stays error on a non-OK status or a body that isn't a JSON object, which
                        // sends the Setting.String72 script instead of calling back.
                        EnumErrorCode code = EnumErrorCode.error;
                        bool flag20 = httpResult2.StatusCode == HttpStatusCode.OK;
                        if (flag20)
                        {
                            jData = (JsonConvert.DeserializeObject(httpResult2.Html) as JObject);
                            bool flag21 = jData != null;
                            if (flag21)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(jData[Public.String102]);
                            }
                        }
                        // Script execution and the callback are marshalled back to the UI thread,
                        // since this code runs on a pool thread.
                        parentForm.InvokeOnUiThreadIfRequired(delegate ()
                        {
                            if (code != EnumErrorCode.success)
                            {
                                parentForm.ExecuteJavascript(Public.String33 + Setting.String72 + Public.String32);
                            }
                            else
                            {
                                // The String107 field is handed to the page as a compact JSON
                                // string rather than as an object.
                                callback.ExecuteAsync(new object[]
                                {
                JsonConvert.SerializeObject(jData[Public.String107], Newtonsoft.Json.Formatting.None)
                                });
                            }
                        });
                    }
                    catch (Exception ex2)
                    {
                        LogHelper.Log(Setting.String72 + ex2.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String72 + ex.ToString());
            }
        }

        /// <summary>
        /// 保存系统设置
        /// </summary>
        public void SaveSystemSettings(string jsarray, IJavascriptCallback callback)
        {
            try
            {
                // Input that deserializes to null returns with no callback. Input that is not an
                // array throws and is only logged.
                JArray jArray = JsonConvert.DeserializeObject<JArray>(jsarray);
                bool flag = jArray == null;
                if (flag)
                {
                    return;
                }
                else
                {
                    // Unlike the upload, this request runs synchronously on the calling thread
                    // before the UI callback is queued.
                    HttpResult httpResult = SaveSystemSettings(jArray.ToObject<List<object>>());
                    JObject jObject = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    bool flag2 = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag2)
                    {
                        jObject = (JsonConvert.DeserializeObject(httpResult.Html) as JObject);
                        bool flag3 = jObject != null;
                        if (flag3)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObject[Public.String102]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        // The callback gets the original jsarray text back together with the
                        // numeric code, so the page can tell which submission the result belongs
                        // to.
                        callback.ExecuteAsync(new object[]
                        {
                            jsarray,
                            (int)code
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Public.String116 + ex.ToString());
            }
        }
    }
}
