/*
 * Exports a paged user list to a spreadsheet file. The method reads a JSON query, asks the user
 * for a save path on the parent form's UI thread, then posts the query to a server endpoint page
 * by page. Each response's rows go into a four-column DataTable, and the query's page index is
 * advanced and re-serialized between requests. The table is then written with NPOIHelper, and the
 * outcome is shown by running script on the parent form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {

        #region 导出用户列表

        public string ExportUserList(string page_url) {
            string json = string.Empty;
            // The `as JObject` cast yields null for arrays or primitive values, so such input
            // skips the dialog and the whole export.
            JObject obj = JsonConvert.DeserializeObject(page_url) as JObject;
            if (obj != null) {
                json = JsonConvert.SerializeObject(obj, Formatting.None);
                // The export runs synchronously and the loop below reassigns json, so the
                // returned string is the last request body sent. If the dialog is cancelled, it is
                // the first serialization; if the input is not a JSON object, it is empty.
                string fileName = null;
                // Invoke runs the dialog on the form's thread and blocks until it closes, so
                // fileName is already set or still null when the check below runs; null means the
                // dialog was cancelled.
                this.parentForm.Invoke(new Action(() => {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = Public.String6;
                    dialog.FileName = "str_128694";
                    if (dialog.ShowDialog() != DialogResult.OK) {
                        return;
                    }
                    fileName = dialog.FileName;
                }));
                if (fileName == null) {
                    return json;
                }
                    int pageIndex = CheckData.Check_Int(obj["str_49962"]);
                    int pageSize = CheckData.Check_Int(obj["str_40020"]);
                    DataTable table = new DataTable();
                    table.Columns.Add(new DataColumn("str_133456", typeof(string)));
                    table.Columns.Add(new DataColumn("str_132502", typeof(string)));
                    table.Columns.Add(new DataColumn("str_132534", typeof(string)));
                    table.Columns.Add(new DataColumn("str_133478", typeof(string)));
                    // Each pass clears loop and only sets it again after a successful page that
                    // leaves more to fetch. A failed status, a non-object body or an error code
                    // ends paging but keeps the rows already collected.
                    bool loop = true;
                    while (loop) {
                        loop = false;
                        string url = Config.ServerURL + "str_133334";
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        bool success = false;
                        JObject resJson = null;
                        if (result.StatusCode == HttpStatusCode.OK) {
                            resJson = JsonConvert.DeserializeObject(result.Html) as JObject;
                            if (resJson != null) {
                                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(resJson["str_11262"]);
                                if (code == EnumErrorCode.success) {
                                    success = true;
                                }
                                if (success) {
                                    int total = CheckData.Check_Int(resJson["str_11286"]["str_129058"]);
                                    // With a total of 45 and a page size of 20, 45/20 = 2.25
                                    // rounds up to 3 pages.
                                    int pageCount = (int)Math.Ceiling((double)total / (double)pageSize);
                                    DataTable rows = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(resJson["str_11286"]["str_129072"]));
                                    if (rows != null && rows.Rows.Count > 0) {
                                        for (int i = 0; i < rows.Rows.Count; i++) {
                                            table.ImportRow(rows.Rows[i]);
                                        }
                                    } else {
                                        // An empty page adds one blank row, so any successful
                                        // response leaves the table non-empty and a file gets
                                        // written.
                                        DataRow dr = table.NewRow();
                                        table.Rows.Add(dr);
                                    }
                                    // Starting at index 1 with 3 pages, the index goes to 2, 3,
                                    // then 4, which stops the loop. The cap of 20 also ends paging
                                    // once the index passes 20.
                                    pageIndex++;
                                    obj["str_49962"] = pageIndex;
                                    json = JsonConvert.SerializeObject(obj);
                                    if (pageIndex <= pageCount && pageIndex <= 20) {
                                        loop = true;
                                    }
                                }
                            }
                        }
                        // This sleep also runs after the last or a failed request, so every export
                        // takes at least one extra second.
                        Thread.Sleep(1000);
                    }
                    bool saved = false;
                    // The keys equal the DataTable column names, and each maps to the value passed
                    // with it to PageSaveToXls.
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers.Add("str_133456", "str_133508");
                    headers.Add("str_132502", "str_133520");
                    headers.Add("str_132534", "str_20930");
                    headers.Add("str_133478", "str_132628");
                    // If the first request fails, no rows exist, nothing is written, and saved
                    // stays false.
                    if (table != null && table.Rows.Count > 0) {
                        saved = NPOIHelper.PageSaveToXls(fileName, table, headers);
                    }
                    // Invoke runs the script on the form's thread and picks one of two messages
                    // from Setting depending on whether the save succeeded.
                    this.parentForm.Invoke(new Action(() => {
                    if (saved) {
                        this.parentForm.ExecuteJavascript("str_103900" + Setting.String51 + "str_19316");
                    } else {
                        this.parentForm.ExecuteJavascript("str_102950" + Setting.String52 + "str_19316");
                    }
                }));
            }
            return json;
        }

        #endregion 导出用户列表

    }
}
