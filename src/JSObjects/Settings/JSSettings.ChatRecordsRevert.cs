/*
 * JavaScript-callable handlers for the settings page, each running its form work on parentForm's
 * UI thread through Invoke or InvokeOnUiThreadIfRequired. Results go back to the page through an
 * IJavascriptCallback or by running script on the form. Import shows the file dialog on the UI
 * thread, then hands the chosen file to importChatRecords on another thread. The
 * password-protection request posts to the server on the calling thread and only switches to the
 * UI thread to report.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Forms;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        //退出
        public void exitsys(string json)
        {
            // Clears the program's reference to the settings form before the form itself is closed
            // on its UI thread.
            Program.instance.settingForm = null;
            parentForm.Invoke(new Action(delegate () { parentForm.Close(); }));
        }

        //保存系统设置
        public void savesystemsetting(string json, IJavascriptCallback callback)
        {
            try
            {
                var jo = JsonConvert.DeserializeObject<JObject>(json);
                if (jo != null)
                {
                    parentForm.Invoke(new Action(delegate ()
                    {
                        int rdbDataSourceValue = CheckData.Check_Int(jo[ResCommon.WebJS014]);//数据源
                        int cbOfflineMsgValue = CheckData.Check_Int(jo[ResCommon.WebJS015]);//离线消息
                        int cbPacketRetryValue = CheckData.Check_Int(jo[ResCommon.WebJS016]);//重发服务

                        // The success reply is sent inside the UI-thread delegate, so it only goes
                        // out once that delegate has run.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(new
                        {
                            code = EnumErrorCode.success,
                            data = ""
                        }, Formatting.None));
                    }));
                }
                else
                {
                    // Input that deserializes to null, such as the text "null", gets an error
                    // reply instead.
                    callback.ExecuteAsync(JsonConvert.SerializeObject(new
                    {
                        code = EnumErrorCode.error,
                        data = ""
                    }, Formatting.None));
                }
            }
            catch (Exception e)
            {
                // On an exception only a log entry is written, and the callback gets no reply.
                LogHelper.Log("保存系统设置-异常", e.ToString());
            }
        }

        //导出所有聊天记录
        public void exportAllChatRecords(string json, IJavascriptCallback callback)
        {
            try
            {
                parentForm.Invoke(new Action(() => { parentForm.ExecuteJavascript(ResCommon.ResTopError + ResChatRecord.CHAT_RECORD_DEVELOPMENT); }));
            }
            catch (Exception e)
            {
                parentForm.Invoke(new Action(() => { parentForm.ExecuteJavascript(ResCommon.ResTopError + ResChatRecord.CHAT_RECORD_ALL_FAIL); }));
                LogHelper.Log("导出聊天记录-异常：" + e.ToString());
            }
        }

        //导入聊天记录
        public void importchatrecords(string json, IJavascriptCallback callback)
        {
            // The file dialog must be shown from the UI thread, so the whole step is marshalled
            // there.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                var jo = JsonConvert.DeserializeObject<JObject>(json);
                // Without a "kind" field the handler returns at once, with no dialog and no
                // callback reply.
                if (jo == null || jo["kind"] == null)
                {
                    return;
                }

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Res.Public.String6;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string filename = dialog.FileName;
                int kind = CheckData.Check_Int(jo["kind"]);
                int isource = CheckData.Check_Int(jo["source"]);
                int imode = CheckData.Check_Int(jo["mode"]);

                // The delegate's BeginInvoke runs the import on a thread-pool thread, so the UI
                // thread is not held during the import; the callback is passed on for that method
                // to answer.
                new Action(() => importChatRecords(filename, kind, isource, imode, callback)).BeginInvoke(null, null);
            });
        }

        //恢复默认设置
        public void revertdefaultsettings(string json)
        {
            parentForm.Invoke(new Action(() => { parentForm.ExecuteJavascript(ResCommon.ResTopError + ResChatRecord.CHAT_RECORD_DEVELOPMENT); }));
        }

        //系统密码保险
        public void getpwdprotect(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + ResCommon.WebAjaxSecurityPwd;

                //创建请求对象
                var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // The code stays error unless the HTTP status is OK and the body parses to a JSON
                // object.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // The server's result code is read from the WebJS002 field and cast to
                        // EnumErrorCode.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ResCommon.WebJS002]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    bool isSuccess = code == EnumErrorCode.success;
                    if (!isSuccess)
                    {
                        // On any non-success code, a script is built from the JS003 prefix, the
                        // message and the closing constant, and run on the page.
                        parentForm.ExecuteJavascript(Constant.JSMETHOD_JS003 + Res.Setting.String52 + Constant.JSMETHOD_END);
                    }

                    // The WebJS003 field is returned even on failure; with no parsed body the
                    // reply is the JSON text null.
                    JToken data = jData != null ? jData[ResCommon.WebJS003] : null;
                    callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None));
                });
            }
            catch (Exception e)
            {
                // Exceptions, including those from the HTTP call, are only logged.
                LogHelper.Log("系统密码保险-异常：" + e.ToString());
            }
        }
    }
}
