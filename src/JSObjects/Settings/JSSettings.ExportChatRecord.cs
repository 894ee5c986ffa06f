/*
 * Lets the embedded web page export chat records to a file the user picks. On the UI thread, a
 * save dialog chooses the path. A background task then posts the page's JSON parameter to the
 * server's export endpoint and writes the returned content text to that file. The outcome goes
 * back to the UI thread, which resets the cursor and runs either the page callback with a success
 * message or the error messages and hideLoading.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void logExportChatRecord(IJavascriptCallback callback, string param)
        {
            // The dialog and cursor must be used on the UI thread, so the work is marshalled there
            // if the caller is on another thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = Res.Setting.String84;
                dialog.Title = Res.Setting.String85;
                dialog.FileName = "ChatRecord";
                // Cancelling returns before any request, so neither the callback nor any message
                // runs.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string savefile = dialog.FileName;
                parentForm.Cursor = Cursors.WaitCursor;

                // The request runs off the UI thread so the window stays responsive; the chosen
                // path is captured before leaving it.
                Task.Run(() =>
                {
                    try
                    {
                        // JObject.Parse throws if param is not a JSON object, and that exception
                        // goes to the catch below.
                        HttpResult r = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/logService/logExportChatRecord", JObject.Parse(param));
                        // Stays error unless a 200 response carries a JSON object whose code field
                        // converts to success.
                        EnumErrorCode code = EnumErrorCode.error;
                        var success = r.StatusCode == System.Net.HttpStatusCode.OK;
                        if (success)
                        {
                            object obj = JsonConvert.DeserializeObject(r.Html);
                            JObject jData = obj as JObject;
                            if (jData != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            }
                            // Success is only possible when jData was non-null, so indexing it
                            // below relies on that check.
                            if (code == EnumErrorCode.success)
                            {
                                string json = CheckData.Check_String(jData["data"]["content"]);

                                // FileMode.Create overwrites any existing file at the chosen path.
                                FileStream outStream = new FileStream(savefile, FileMode.Create, FileAccess.Write);
                                StreamWriter sw = new StreamWriter(outStream);
                                sw.Write(json);
                                sw.Close();    // 文本写入流关闭
                                outStream.Dispose();    // 文件流释放资源
                            }
                        }

                        // Switches back to the UI thread because the cursor and the JavaScript
                        // calls act on the form.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            parentForm.Cursor = Cursors.Default;
                            if (code == EnumErrorCode.success)
                            {
                                callback.ExecuteAsync();
                                parentForm.ExecuteJavascript("showMsg('" + Res.Setting.String29 + "')");
                            }
                            else
                            {
                                parentForm.ExecuteJavascript("showErrorMsg('" + Res.Setting.String15 + "')");
                                parentForm.ExecuteJavascript("hideLoading()");
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the request, parsing or file write lands here and is
                        // only logged, and the UI block above is then not run.
                        LogHelper.Log("记录聊天记录出错：" + ex);
                    }
                });
            });
        }
    }
}
