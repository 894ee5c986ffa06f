using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Record;
using Action = System.Action;
using Control = System.Windows.Forms.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBox = System.Windows.Forms.MessageBox;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// Sends the page's JSON parameters to the server's Excel-loading endpoint, then answers
        /// the page through the callback or with an error message.
        /// </summary>
        public void ImportExcel(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/Sys_ExcelTemplate/Home/DoLoadDataFromExcel";
                var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // code starts as error and changes only when the response is HTTP 200 and its body
                // parses as a JSON object, so a failed request or a non-object body ends in the
                // error branch.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool b = result.StatusCode == System.Net.HttpStatusCode.OK;
                if (b)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }
                // The reply to the page runs on the form's UI thread, and on success only the
                // "data" member of the response is serialized back to the callback.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript($"Vue.prototype.$message.error('{Setting.String1}')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, so the callback is not called and the page gets
                // no message.
                LogHelper.Log($"ExcelExport接口调用失败：{ex.ToString()}");
            }
        }

        /// <summary>
        /// Lets the user pick a spreadsheet, reads it into a DataTable and returns it to the page
        /// as JSON if it passes three checks.
        /// </summary>
        public void LoadData(string param, IJavascriptCallback callback)
        {
            try
            {
                string filename;
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = Setting.FileFilter;
                // The dialog is shown through parentForm.Invoke so that it runs on the UI thread;
                // if the user cancels, the method returns without calling the callback.
                if (!((DialogResult)parentForm.Invoke(new Func<DialogResult>(dialog.ShowDialog)) == DialogResult.OK))
                    return;
                filename = dialog.FileName;
                // The file is read through the delegate's BeginInvoke, so the calling thread does
                // not wait for the read.
                new Action(() =>{
                    System.Data.DataTable record = null;
                    try
                    {
                        record = NPOIHelper.ReadToDataTable(filename, null);
                        if (record == null || record.Rows.Count == 0)
                        {
                            parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript($"Vue.prototype.$message.error('{Setting.String52}')"));
                            return;
                        }
                        // At most 50 data rows are accepted: a sheet with 50 rows passes, and one
                        // with 51 gets the same message as an empty sheet.
                        if (record.Rows.Count > 50)
                        {
                            parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript($"Vue.prototype.$message.error('{Setting.String52}')"));
                            return;
                        }
                        // Both the String58 and String59 column headers must be present, and any
                        // other columns are passed through unchecked.
                        if (!record.Columns.Contains(Setting.String58) || !record.Columns.Contains(Setting.String59))
                        {
                            parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript($"Vue.prototype.$message.error('{Setting.String52}')"));
                            return;
                        }
                        // On success the whole table, with every column, is serialized and passed
                        // to the callback.
                        parentForm.InvokeOnUiThreadIfRequired(() => callback.ExecuteAsync(JsonConvert.SerializeObject(record, Formatting.None)));     
                       
                    }
                    catch (Exception ex)
                    {
                        // Failures inside the background read show Setting.String3 on the page.
                        parentForm.BeginInvoke(new Action(() => parentForm.ExecuteJavascript($"Vue.prototype.$message.error('{Setting.String3}')")));
                        LogHelper.Log($"加载Excel失败：{ex.ToString()}");
                    }
                }).BeginInvoke(null, null);    

            }
            catch (Exception ex)
            {
                // Errors raised before the background read starts, such as from the dialog, show a
                // desktop message box with Setting.String54 and the full exception text.
                parentForm.InvokeOnUiThreadIfRequired(() => MessageBox.Show($"{Setting.String54}\n{ex.ToString()}"));
                LogHelper.Log("ExcelExport接口调用失败：" + ex.ToString());
            }
        }
    }
}
