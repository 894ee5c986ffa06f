/*
 * Exports per-member message statistics for a group to an Excel file and reports the outcome to
 * the browser page through JavaScript calls. GetExportGroupMemberMessageStatistics parses the
 * request JSON, asks for a save path, then posts the request to the server page by page, bumping
 * the page number in the JSON each round and gathering rows into one DataTable. When paging stops,
 * the table is written with NPOIHelper and a success or error message is shown on the UI thread.
 * ReturnGroupMemberMessageStatistics separately copies paging values into a server response and
 * hands its "data" object to a named JavaScript callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 返回群成员消息统计
        /// </summary>
        private void ReturnGroupMemberMessageStatistics(string callback, bool success, JObject jData, int page, int size, int pid, int fid)
        {
            // jData must hold a "data" object, since page, size, pid and fid are written into it
            // and only that object becomes the callback argument, as in
            // callback({...,"page":2,...}).
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                if (success)
                {
                    jData["data"]["page"] = page;
                    jData["data"]["size"] = size;
                    jData["data"]["pid"] = pid;
                    jData["data"]["fid"] = fid;
                    parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                }
                else
                {
                    // On failure the callback is not called; only a generic error is shown.
                    parentForm.ExecuteJavascript("showError('" + Res.Setting.String1 + "');");
                }
            });
        }

        /// <summary>
        /// 获取导出群成员消息统计
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public bool GetExportGroupMemberMessageStatistics(string json)
        {
            JObject jsonData = JsonConvert.DeserializeObject(json) as JObject;
            // A body that is not a JSON object, such as an array, makes the as-cast yield null and
            // takes the error branch.
            bool flag = jsonData != null;
            if (flag)
            {
                // The file dialog runs on the UI thread; the requests and the export run on a pool thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = Res.Public.String6;
                    sfd.FileName = "GroupMemberMessageStatistics.xls";
                    bool flag3 = sfd.ShowDialog() != DialogResult.OK;
                    if (flag3)
                    {
                        // Cancelling the dialog ends the export silently, with no message to the
                        // page.
                        return;
                    }
                    int page = CheckData.Check_Int(jsonData["page"]);
                    // size is the divisor for the page count below.
                    int size = CheckData.Check_Int(jsonData["size"]);
                    string filePath = sfd.FileName;
                    // The four columns are the export layout; response rows are copied in with
                    // ImportRow.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("MID", typeof(string));
                    dt.Columns.Add("MName", typeof(string));
                    dt.Columns.Add("MDeduct", typeof(string));
                    dt.Columns.Add("MResult", typeof(string));
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                    // The loop runs at least once and repeats only after a successful response
                    // that leaves pages to fetch.
                    bool next = true;
                    while (next)
                    {
                        next = false;
                        string url = Config.ServerURL + "/api/group/memberMessageStatistics";
                        // json is rebuilt after each successful page, so every request carries the
                        // incremented page number.
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        JObject resultData = null;
                        // A non-OK status or a non-success code ends the loop, keeping the rows
                        // gathered so far.
                        if (result.StatusCode == HttpStatusCode.OK)
                        {
                            resultData = JsonConvert.DeserializeObject(result.Html) as JObject;
                            if (resultData != null && (EnumErrorCode)CheckData.Check_Int(resultData["code"]) == EnumErrorCode.success)
                            {
                                int total = CheckData.Check_Int(resultData["data"]["total"]);
                                // For example total 45 and size 20 give ceil(2.25) = 3 pages.
                                int pageCount = (int)Math.Ceiling((double)total / (double)size);
                                DataTable dtList = JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(resultData["data"]["list"]));
                                if (dtList != null && dtList.Rows.Count > 0)
                                {
                                    dtList.Columns.Add("MResult");
                                    for (int index = 0; index < dtList.Rows.Count; index++)
                                    {
                                        DataRow dr = dtList.Rows[index];
                                        // MResult is MName minus MDeduct as integers, so "10" and
                                        // "3" give 7.
                                        dr["MResult"] = CheckData.Check_Int(dr["MName"]) - CheckData.Check_Int(dr["MDeduct"]);
                                        dt.ImportRow(dr);
                                    }
                                }
                                else
                                {
                                    // An empty page adds one blank row, so the table is non-empty
                                    // and the file is still written.
                                    DataRow emptyRow = dt.NewRow();
                                    dt.Rows.Add(emptyRow);
                                }
                                page++;
                                jsonData["page"] = page;
                                json = jsonData.ToString();
                                // Starting at page 1 with 3 pages, pages 1 to 3 are fetched and
                                // the loop stops once page reaches 4; the check against 20 stops
                                // it after page 20 at the latest.
                                if (page <= pageCount && page <= 20)
                                {
                                    next = true;
                                }
                            }
                        }
                        // The one-second pause follows every request, including the last.
                        Thread.Sleep(1000);
                    }
                    // Each header title is the same as its column name.
                    Dictionary<string, string> titleNames = new Dictionary<string, string>();
                    titleNames.Add("MID", "MID");
                    titleNames.Add("MName", "MName");
                    titleNames.Add("MDeduct", "MDeduct");
                    titleNames.Add("MResult", "MResult");
                    bool flag5 = false;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // If the first request failed, no rows exist, nothing is saved, and the
                        // error message is shown.
                        flag5 = NPOIHelper.PageSaveToXls(filePath, dt, titleNames);
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                    if (flag5)
                    {
                        parentForm.ExecuteJavascript("showSuccess('" + Res.Setting.String2 + "');");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("showError('" + Res.Setting.String3 + "');");
                    }
                    });
                    });
                });
            }
            else
            {
                parentForm.ExecuteJavascript("showError('" + Res.Setting.String1 + "');");
            }
            // The return value is always false; the result reaches the page only through
            // showSuccess or showError.
            return false;
        }
    }
}
