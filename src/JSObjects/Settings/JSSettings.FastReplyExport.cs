/*
 * Exports the quick-reply list to an .xls file chosen by the user, then reports back to the page's
 * JavaScript. The save dialog is shown on the UI thread, and the work runs as a queued delegate so
 * the dialog callback can return. That work posts the page's JSON to the server and builds the
 * sheet from cached replies and groups, not from the server reply. The result is marshalled back
 * to the UI thread, which either passes the server's "data" to the callback or shows an alert.
 */
namespace LandaTix.Code.JSObjects.Settings
{
    using System;
    using System.Collections.Generic;

    using CefSharp;
    using CefSharp.WinForms.Internals;

    using LandaTix.Code.Common;
    using LandaTix.Code.Enums;
    using LandaTix.Code.Models;
    using LandaTix.Res;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Data;
    using System.Windows.Forms;
    /// <summary>
    /// 设置页面JS脚本回调类
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 导出快捷回复列表
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void ExportFastreplyList(string json, IJavascriptCallback callback)
        {
            // The dialog is only configured here; it is shown inside the UI-thread delegate below,
            // because a modal WinForms dialog needs the UI thread.
            SaveFileDialog webFileDialog = new SaveFileDialog();
            webFileDialog.Filter = "Excel files (*.xls)|*.xls";
            webFileDialog.FileName = "快捷回复.xls";
            webFileDialog.OverwritePrompt = true;
            webFileDialog.RestoreDirectory = true;
            webFileDialog.FilterIndex = 1;

            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                if (webFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The tab and file name are copied into locals before the background work starts,
                // so that work uses the values from the moment the user confirmed.
                int kind = this.tab;
                string filename = webFileDialog.FileName;

                Action exportAction = () =>
                {
                    bool success = false;
                    JObject jData = null;

                    string url = Config.ServerURL + "/multiopt/fastreply/get_fastreply_list";

                    // The page's JSON string is parsed into an object and sent as the request
                    // body. jData stays null unless the status is OK and the reply parses as a
                    // JSON object.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (null != jData)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorcode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    DataTable dt = new DataTable(LangHelper.GetLang("str111806"));

                    // Rows are written using the same four language-key lookups as column names,
                    // so each cell lands in its column.
                    dt.Columns.AddRange(new DataColumn[] { new DataColumn(LangHelper.GetLang("str111822")),
                                                             new DataColumn(LangHelper.GetLang("str17310")),
                                                             new DataColumn(LangHelper.GetLang("str17324")),
                                                             new DataColumn(LangHelper.GetLang("str51592"))});

                    ReplyContent result = new ReplyContent();
                    result.ReplyItemList = FastReplyCacheManager.GetFastreplyList();
                    result.ReplyTypeList = FastReplyCacheManager.GetFastreplyGroupList();

                    if (result != null)
                    {
                        List<FastreplyGroupItem> replyGroupList = result.ReplyTypeList;

                        List<FastreplyItem> replyItemList = result.ReplyItemList;

                        foreach (FastreplyItem item in replyItemList)
                        {
                            // Tab 0 keeps only replies with ownerid 0, and tab 1 keeps only those
                            // with a nonzero ownerid. Any other tab value keeps every reply.
                            if (kind == 0 && item.ownerid != 0)
                            {
                                continue;
                            }

                            if (kind == 1 && item.ownerid == 0)
                            {
                                continue;
                            }

                            FastreplyGroupItem group = null;
                            // On tab 0, the group must have op "user"; on other tabs, any op
                            // except "user". For example, a tab 0 reply with groupid 5 takes the
                            // name of the "user" group with id 5. If there is no match, it gets
                            // the fallback label.
                            if (kind == 0)
                            {
                                group = replyGroupList != null ? replyGroupList.Find(t => t.op == "user" && t.id == item.groupid) : null;
                            }
                            else
                            {
                                group = replyGroupList != null ? replyGroupList.Find(t => t.op != "user" && t.id == item.groupid) : null;
                            }

                            DataRow row = dt.NewRow();
                            row[LangHelper.GetLang("str111822")] = group != null ? group.name : LangHelper.GetLang("str111842");
                            row[LangHelper.GetLang("str17310")] = item.title;
                            row[LangHelper.GetLang("str17324")] = item.content;
                            row[LangHelper.GetLang("str51592")] = item.contenttype;

                            // NewRow does not attach the row to the table, so replies with
                            // contenttype 2 or more are simply dropped from the sheet.
                            if (item.contenttype >= 2)
                            {
                                continue;
                            }

                            dt.Rows.Add(row);
                        }
                    }

                    DataSet ds = new DataSet();
                    ds.Tables.Add(dt);

                    // The export is written as a one-table DataSet, whose table name comes from a
                    // language key.
                    NPOIHelper.DataSetToExcel(ds, filename);
                    success = true;

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // The callback receives the server's "data" field as compact JSON. Because
                        // of this test, it needs jData from the earlier request, not just the file
                        // write.
                        if (success && jData != null)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None));
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("alert('" + Setting.String1 + "');");
                        }
                    });
                };

                // BeginInvoke is called with no callback or state, so nothing waits on it or
                // collects its result.
                exportAction.BeginInvoke(null, null);
            });
        }
    }
}
