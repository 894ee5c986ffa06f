/*
 * Two JavaScript-callable methods do their network work off the UI thread and report back to the
 * page. ChooseFileAsync lets the user pick a local file, checks its size, and uploads it as a
 * multipart form item with authentication. PostDataAsync posts a JSON object with authentication.
 * Both read the numeric errcode from the response. Only on success do they pass the serialized
 * "path" value to the JavaScript callback; otherwise they run an alert script on the parent form,
 * and exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// JSMain(js里面main中的方法)
    /// (只和当前客户端有关的方法)
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 选择并上传文件
        /// </summary>
        /// <param name="maxsize"></param> (mb)
        public async void ChooseFileAsync(int maxsize, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                string filename = ""; // 获取本地文件路径
                                      //获取路径
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Setting.String17;
                // The dialog is shown through parentForm.Invoke because this code runs on a
                // thread-pool thread. If the user cancels, the method returns and the callback is
                // never called.
                if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(dialog.ShowDialog)) != DialogResult.OK)
                {
                    return;
                }


                filename = dialog.FileName;

                // 获取文件大小
                FileInfo fileInfo = new FileInfo(filename);
                // maxsize is in megabytes. For example, maxsize 5 allows 5,242,880 bytes, so a 6
                // MB file shows the alert and is not uploaded.
                if (fileInfo.Length > maxsize * 1024 * 1024)
                {
                    parentForm.ExecuteJavascript($"MiTool.Msg.alert({string.Format(Setting.String65, maxsize.ToString() + "MB")});");
                    return;
                }

                // The upload runs through the delegate's BeginInvoke, so the Task.Run body returns
                // without waiting for it. Its errors are handled by the try block inside the
                // delegate.
                new Action(() =>
                {
                    try
                    {
                        //上传
                        string url = Config.ServerURL + "/Files/File";

                        List<FormItem> formItems = new List<FormItem>();
                        FormItem formItem = new FormItem();
                        formItem.Value = filename;
                        formItem.IsFile = true;
                        formItems.Add(formItem);

                        HttpResult r = HttpModule.HttpFormPost_WithAuth(url, formItems);

                        // code starts as error, so a non-200 status or an unusable body falls
                        // through to the failure alert.
                        var code = EnumErrorCode.error;
                        JObject jData = null;

                        if (r.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // The "as" cast gives null when the body is a JSON array or scalar,
                            // which leaves code as error.
                            jData = JsonConvert.DeserializeObject(r.Html) as JObject;//原始的json数据

                            if (jData != null)
                                code = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                        }

                        // The callback and the scripts run on the UI thread.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code == EnumErrorCode.success)
                            {
                                //上传成功
                                callback.ExecuteAsync(JsonConvert.SerializeObject(jData["path"], Newtonsoft.Json.Formatting.None));
                            }
                            else
                            {
                                //上传失败
                                parentForm.ExecuteJavascript($"MiTool.Msg.alert({Setting.String52});");
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // When an exception occurs, neither the callback nor an alert runs, so the
                        // page gets no answer.
                        LogHelper.Log("上传文件异常:" + ex.ToString());
                    }
                }).BeginInvoke(null, null);
            });

        }

        /// <summary>
        /// 提交数据(需要登录验证)
        /// </summary>
        /// <param name="param"></param> json参数
        public async void PostDataAsync(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/Api/Post";

                    // JObject.Parse throws if param is not a JSON object; the catch below logs it.
                    HttpResult r = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));

                    var code = EnumErrorCode.error;
                    JObject jData = null;

                    if (r.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Unlike the cast in ChooseFileAsync, JObject.Parse throws on a non-object
                        // body, so such a response ends in the catch rather than the alert.
                        jData = JObject.Parse(r.Html);//原始的json数据

                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["path"], Newtonsoft.Json.Formatting.None));
                        }
                        else if (code == EnumErrorCode.sessionid_invalid)
                        {
                            // An invalid session runs the script in String42 instead of the
                            // generic alert.
                            parentForm.ExecuteJavascript(String42);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript($"MiTool.Msg.alert({Public.String33});");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("提交数据异常:" + ex.ToString());
                }
            });
        }

    }
}
