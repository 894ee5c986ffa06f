/*
 * Exports chat history to a spreadsheet file the user chooses. It asks for a save path, then
 * repeatedly posts the caller's JSON query to the chat-records endpoint, advancing pageIndex each
 * round and gathering the returned rows into one DataTable. Paging stops when a request fails,
 * when the server's total is used up, or once the page counter passes 20. The gathered rows are
 * written with header labels through NPOIHelper, and a tip script reports success or failure back
 * to the page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Res;
using LandaTix.Code.Enums;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void ExportChatHistoryRecords(string json, string callback)
        {
            bool isSuccess = false;
            JObject obj;
            // Input that is not a JSON object ends the call silently, before any dialog is shown.
            if ((obj = JsonConvert.DeserializeObject(json) as JObject) == null) return;
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = Public.String6;
            saveDialog.FileName = "chat_records.xls";
            // ShowDialog is run through parentForm.Invoke so the dialog opens on the form's
            // thread; cancelling returns without showing any tip.
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(saveDialog.ShowDialog)) != DialogResult.OK) return;
            int page = CheckData.Check_Int(obj["pageIndex"]);
            int pageSize = CheckData.Check_Int(obj["pageSize"]);
            string path = saveDialog.FileName;
            DataTable dt = new DataTable();
            // These column names are the keys ImportRow matches against the server rows, and the
            // keys of dcHeader below.
            dt.Columns.Add("time", typeof(string));
            dt.Columns.Add("from", typeof(string));
            dt.Columns.Add("to", typeof(string));
            dt.Columns.Add("cont", typeof(string));
            dt.Columns.Add("sfrom", typeof(string));
            dt.Columns.Add("sto", typeof(string));
            dt.Columns.Add("sstatus", typeof(string));
            bool hasNext;
            do
            {
                hasNext = false;
                string url = Config.ServerURL + "/api/chatrecords";
                // json is reserialized from obj after each page, so each request carries the
                // updated pageIndex.
                LandaTix.Code.Common.HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool isOk = false;
                JObject resultObj = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resultObj = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (resultObj != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(resultObj["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            isOk = true;
                        }
                    }
                }
                if (isOk)
                {
                    int total = CheckData.Check_Int(resultObj["data"]["total"]);
                    // Example: total 45 and pageSize 20 give pageCount 3; starting at pageIndex 1,
                    // pages 1, 2 and 3 are fetched and the loop stops once page becomes 4.
                    int pageCount = (int)Math.Ceiling((double)total / (double)pageSize);
                    DataTable arrayTable = JsonConvert.DeserializeObject<System.Data.DataTable>(CheckData.Check_String(resultObj["data"]["rows"]));
                    if (arrayTable != null && arrayTable.Rows.Count > 0)
                    {
                        for (int arrayCount = 0; arrayCount < arrayTable.Rows.Count; arrayCount++)
                        {
                            // ImportRow copies values by column name, so server fields whose names
                            // are not among dt's seven columns are dropped.
                            dt.ImportRow(arrayTable.Rows[arrayCount]);
                        }
                    }
                    else
                    {
                        // An empty page still adds one blank row to the export.
                        DataRow newRow = dt.NewRow();
                        dt.Rows.Add(newRow);
                    }
                    page++;
                    obj["pageIndex"] = page;
                    json = JsonConvert.SerializeObject(obj);
                    // Both bounds must hold to continue, so no page after the 20th is requested,
                    // whatever the server total.
                    if (page <= pageCount && page <= 20)
                    {
                        hasNext = true;
                    }
                }
                // The one-second pause follows every request, including the last and any failed
                // one.
                Thread.Sleep(1000);
            } while (hasNext);
            Dictionary<string, string> dcHeader = new Dictionary<string, string>();
            dcHeader.Add("time", "发送时间");
            dcHeader.Add("from", "流水号");
            dcHeader.Add("to", "对方流水号");
            dcHeader.Add("cont", "内容");
            dcHeader.Add("sfrom", "对方名称");
            dcHeader.Add("sto", "对方组");
            dcHeader.Add("sstatus", "状态");
            // If no row was gathered, as when the first request fails, no file is written and the
            // failure tip is shown.
            if (dt != null && dt.Rows.Count > 0)
            {
                isSuccess = NPOIHelper.PageSaveToXls(path, dt, dcHeader);
            }
            if (isSuccess)
            {
                parentForm.ExecuteJavascript("MZClient.showTip('" + Setting.String51 + "')");
            }
            else
            {
                parentForm.ExecuteJavascript("MZClient.showTip('" + Setting.String52 + "')");
            }
        }
    }
}
