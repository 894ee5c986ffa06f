/*
 * Exposes two operations to the page's JavaScript: updating user info and uploading a chosen
 * history file to the server. Both follow the same path: work runs off the UI thread, an
 * authenticated POST goes to a path under Config.ServerURL, and the JSON reply's code is cast to
 * EnumErrorCode. The result then goes back on the form's UI thread, either through the JavaScript
 * callback or through a message script built from resource strings. Exceptions are only logged.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Threading.Tasks;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using CefSharp;
using System.Windows.Forms;
using LandaTix.Code.Enums;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UpdateUserInfo(string param, IJavascriptCallback callback)
        {
            // The task lets the method return before the POST finishes, so the page learns the
            // outcome only through the callback or the script run on the form.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/user/updateinfo";
                    var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    // Starting at error means a non-OK status, an unparsable body or non-object
                    // JSON all take the failure branch below.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // The "code" token goes through Check_Int before the cast, and only
                            // EnumErrorCode.success counts as success.
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }

                    // The callback and any script run on the form's UI thread, not on the task
                    // thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // 操作成功
                        if (code == EnumErrorCode.success)
                        {
                            // Only the property named by Res.Setting.String8 is passed to the
                            // callback, serialized without indentation.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Res.Setting.String8], Formatting.None));
                        }
                        else
                        {
                            // The failure message is a script made by concatenating three resource
                            // strings, with String1 and String2 around the message part.
                            this.parentForm.ExecuteJavascript(Res.Setting.String1 + Res.Setting.String3 + Res.Setting.String2);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Errors from parsing param, the request or deserialization are only logged,
                    // so neither the callback nor the message runs.
                    LogHelper.Log(Res.Setting.String4 + ex.ToString());
                }
            });
        }
        /// <summary>
        /// 备份历史记录
        /// </summary>
        /// <param name="callback"></param>
        public void BackUpHistory(IJavascriptCallback callback)
        {
            // 打开文件夹选择对话框
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // The dialog must be shown on the UI thread, which is why the whole body sits
                // inside InvokeOnUiThreadIfRequired.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Res.Setting.String75;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Reading and uploading run through the delegate's asynchronous invocation, so
                    // the UI lambda returns as soon as the dialog closes. ofd is captured so its
                    // FileName can be read there.
                    new Action(() =>
                    {
                        try
                        {
                            string fileName = ofd.FileName;

                            // 读取文件数据
                            StringBuilder sb = new StringBuilder();
                            using (var s = new StreamReader(fileName, Encoding.UTF8))
                            {
                                string str = string.Empty;
                                // ReadLine drops line terminators and Append adds none, so
                                // "ab\ncd" becomes "abcd" with length 4. Line breaks do not count
                                // toward the length limit.
                                while ((str = s.ReadLine()) != null)
                                {
                                    sb.Append(str);
                                }
                                s.Close();
                            }

                            // The upload is rejected if the text is empty, longer than 200
                            // characters, or the file is not txt/html.
                            var data = sb.ToString();
                            // 检查如果读取的文件数据为空，超过200字符，或者不是文本，弹出提醒提示框并退出
                            if (data.IsEmpty() || data.Length > 200 || !CheckData.IsTxtOrHtml(fileName))
                            {
                                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                                {
                                    this.parentForm.ExecuteJavascript(Res.Setting.String1 + Res.Setting.String76 + Res.Setting.String2);
                                });
                                // This return leaves only the background delegate, and the
                                // callback is not invoked.
                                return;
                            }

                            var name = Path.GetFileName(fileName);
                            JObject jParam = new JObject();
                            // The body holds the bare file name, without its directory, and the
                            // joined text, under the keys given by String7 and String8.
                            jParam.Add(Res.Setting.String7, (JToken)name);
                            jParam.Add(Res.Setting.String8, (JToken)data);

                            string url = Config.ServerURL + "/api/sql/backup_sql";
                            var result = HttpModule.HttpPost_WithAuth(url, jParam);
                            bool success = false;

                            JObject jData = null;
                            if (result.StatusCode == HttpStatusCode.OK)
                            {
                                jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                                if (jData != null)
                                {
                                    // Here the result code is read from the property named by
                                    // Res.Setting.String3.
                                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String3]);
                                    if (code == EnumErrorCode.success)
                                    {
                                        success = true;
                                    }
                                }
                            }

                            this.parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                if (success)
                                {
                                    // Success calls the callback with no arguments.
                                    callback.ExecuteAsync();
                                }
                                else
                                {
                                    this.parentForm.ExecuteJavascript(Res.Setting.String1 + Res.Setting.String77 + Res.Setting.String2);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // The page gets neither a callback nor a message after an exception;
                            // it is only logged, with the String9 prefix.
                            LogHelper.Log(Res.Setting.String9 + ex.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            });
        }
    }
}
