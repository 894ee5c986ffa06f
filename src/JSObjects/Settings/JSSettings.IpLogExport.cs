/*
 * Exports IP log search results to an Excel file chosen by the user. It posts the stored search
 * request to the server once per page. Each returned row gets operator, target, tag and
 * operate-type names filled in, and is then copied into a table with fixed columns. The table is
 * saved with localized headers, and a success or error tip is shown in the page through
 * JavaScript. Between requests it writes the next page number into obj and re-serializes it into
 * request.json, so each post asks for the following page.
 */
using CefSharp;
using Mi.Common;
using Mi.UI;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Util;
using MiChatResources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        private sealed partial class IpLogExportState
        {
            internal void Export()
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Excel文件(*.xlsx)|*.xlsx|Excel文件(*.xls)|*.xls";
                dlg.FileName = "浏览器设置";
                // Cancelling the dialog returns before any server request is sent.
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The starting page and the page size come from obj. pageSize is the divisor that
                // turns the server's total into a page count.
                int page = TypeConvert.ToInt32(obj.GetValue("page"));
                int pageSize = TypeConvert.ToInt32(obj.GetValue("pageSize"));
                string file = dlg.FileName;
                // These columns fix the export layout. ImportRow keeps only values whose column
                // names match one of them, so other fields in the server rows are dropped.
                DataTable tb = new DataTable();
                tb.Columns.Add(new DataColumn("序号", typeof(string)));
                tb.Columns.Add(new DataColumn("terminalId", typeof(string)));
                tb.Columns.Add(new DataColumn("keyword", typeof(string)));
                tb.Columns.Add(new DataColumn("tags", typeof(string)));
                tb.Columns.Add(new DataColumn("operateTypeName", typeof(string)));
                tb.Columns.Add(new DataColumn("operateTime", typeof(string)));
                tb.Columns.Add(new DataColumn("operatorName", typeof(string)));
                tb.Columns.Add(new DataColumn("targetName", typeof(string)));
                tb.Columns.Add(new DataColumn("ip", typeof(string)));
                tb.Columns.Add(new DataColumn("content", typeof(string)));
                tb.Columns.Add(new DataColumn("mac", typeof(string)));
                tb.Columns.Add(new DataColumn("hostName", typeof(string)));
                tb.Columns.Add(new DataColumn("remark", typeof(string)));
                bool hasMore = true;
                // This array is indexed directly by each row's numeric operateType, so the value 2
                // picks the third entry. A value outside 0 to 7 raises IndexOutOfRangeException.
                string[] operateTypes = new string[] { "量省线", "线访问", "非线访问", "通一连", "通二连", "通三连", "误省一", "误省二" };
                // The operator list is fetched once and reused to resolve operatorId and targetId
                // on every row of every page.
                List<OperatorItem> operators = SettingCacheManager.GetOperatorList(null);
                while (hasMore)
                {
                    // hasMore is set back to true only after a successful page with pages left. A
                    // non-OK HTTP status, a non-JObject body or a non-success status therefore
                    // ends the loop, and the rows gathered so far are kept.
                    hasMore = false;
                    string url = HttpUtility.UrlCombin(Config.ServerURL, "/Api/IP/SearchByType");
                    // The body is whatever request.json holds at this moment, which after the
                    // first page is the re-serialized obj carrying the advanced page number.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(request.json));
                    bool success = false;
                    JObject jobject = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jobject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jobject != null)
                        {
                            EnumErrorCode status = (EnumErrorCode)TypeConvert.ToInt32(jobject.GetValue("status"));
                            if (status == EnumErrorCode.success)
                            {
                                success = true;
                            }
                            if (success)
                            {
                                int total = TypeConvert.ToInt32(jobject.GetValue("data")["total"]);
                                // The page count is rounded up, so a total of 45 with pageSize 20
                                // gives 3 pages.
                                int pageCount = (int)Math.Ceiling((double)total / (double)pageSize);
                                DataTable dt = JsonConvert.DeserializeObject<DataTable>(TypeConvert.ToString(jobject.GetValue("data")["list"]));
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // These name columns are added to each page's table before the
                                    // loop fills them, because the server rows carry only ids.
                                    dt.Columns.Add("operatorName");
                                    dt.Columns.Add("targetName");
                                    dt.Columns.Add("operateTypeName");
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        // Every operator is checked with no early exit, so if two
                                        // operators share an id, the later one's name wins.
                                        foreach (OperatorItem item in operators)
                                        {
                                            if (TypeConvert.ToInt32(dt.Rows[i]["operatorId"]) == item.id)
                                            {
                                                dt.Rows[i]["operatorName"] = item.operatorname;
                                            }
                                            if (TypeConvert.ToInt32(dt.Rows[i]["targetId"]) == item.id)
                                            {
                                                dt.Rows[i]["targetName"] = item.operatorname;
                                            }
                                        }
                                        if (request.owner.arraytags != null)
                                        {
                                            // The tags field holds '|'-separated ids. The field is
                                            // cleared, then each matching tag name is appended to
                                            // it followed by '|'.
                                            string[] tagIds = TypeConvert.ToString(dt.Rows[i]["tags"]).Split(new char[] { '|' });
                                            dt.Rows[i]["tags"] = string.Empty;
                                            foreach (JToken tag in request.owner.arraytags)
                                            {
                                                for (int j = 0; j < tagIds.Length; j++)
                                                {
                                                    if (TypeConvert.ToInt32(tagIds[j]) == TypeConvert.ToInt32(tag["id"]))
                                                    {
                                                        DataRow row = dt.Rows[i];
                                                        row["tags"] = row["tags"]?.ToString() + tag["name"]?.ToString() + "|";
                                                    }
                                                }
                                            }
                                            // This strips the trailing separator, so "A|B|"
                                            // becomes "A|B". If no tag matched, the field stays
                                            // empty and is left as it is.
                                            if (!string.IsNullOrEmpty(TypeConvert.ToString(dt.Rows[i]["tags"])))
                                            {
                                                dt.Rows[i]["tags"] = TypeConvert.ToString(dt.Rows[i]["tags"]).Substring(0, TypeConvert.ToString(dt.Rows[i]["tags"]).LastIndexOf('|'));
                                            }
                                        }
                                        dt.Rows[i]["operateTypeName"] = operateTypes[TypeConvert.ToInt32(dt.Rows[i]["operateType"])];
                                        tb.ImportRow(dt.Rows[i]);
                                    }
                                }
                                else
                                {
                                    // A page with no rows still adds one blank row. That makes tb
                                    // non-empty, so the save below runs even when nothing was
                                    // found.
                                    DataRow emptyRow = tb.NewRow();
                                    tb.Rows.Add(emptyRow);
                                }
                                // The page number is advanced and written back into obj and
                                // request.json. This is how the next iteration fetches the
                                // following page.
                                page++;
                                obj["page"] = page;
                                request.json = JsonConvert.SerializeObject(obj);
                                // The stop check runs after the increment. Starting at page 1 with
                                // 50 pages available, pages 1 to 20 are fetched, and the loop
                                // stops when page reaches 21, so a run never goes past page 20.
                                if (page <= pageCount && page <= 20)
                                {
                                    hasMore = true;
                                }
                            }
                        }
                    }
                    // The one-second pause follows every request, including the last one and any
                    // failed one.
                    Thread.Sleep(1000);
                }
                bool saved = false;
                // Maps each table column name to the header text written into the spreadsheet by
                // the save helper.
                Dictionary<string, string> headerDict = new Dictionary<string, string>();
                headerDict.Add("序号", "序号");
                headerDict.Add("terminalId", "终端ID");
                headerDict.Add("keyword", "关键字");
                headerDict.Add("tags", "标签");
                headerDict.Add("operateTypeName", "操作类型");
                headerDict.Add("operateTime", "操作时间");
                headerDict.Add("operatorName", "操作人");
                headerDict.Add("targetName", "操作对象");
                headerDict.Add("ip", "IP地址");
                headerDict.Add("content", "内容");
                headerDict.Add("mac", "MAC地址");
                headerDict.Add("hostName", "计算机名");
                headerDict.Add("remark", "备注");
                if (tb != null && tb.Rows.Count > 0)
                {
                    // saved stays false unless the helper reports success, so an empty table leads
                    // to the error tip.
                    saved = LandaTix.Code.Common.NPOIHelper.PageSaveToXls(file, tb, headerDict);
                }
                if (saved)
                {
                    // The outcome is reported to the hosting page by running a script in the
                    // parent form.
                    request.owner.parentForm.ExecuteJavascript("showSuccessTip('" + "导出成功" + "')");
                    return;
                }
                request.owner.parentForm.ExecuteJavascript("showErrorTip('" + "导出失败" + "')");
            }
        }
    }
}
