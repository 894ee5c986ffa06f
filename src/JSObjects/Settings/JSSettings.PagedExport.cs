/*
 * Exports every page of a server-side list to a spreadsheet chosen by the user. Each pass posts
 * the current request to the server and reads the total count and a page of rows from the reply.
 * It fills in operator names and status text for each row and copies the row into one combined
 * table. It then moves the page index forward in both obj and request.json, so the next pass asks
 * for the next page. When paging stops, the table is written with display headers, and a success
 * or failure script runs in the owner form.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Net;
using LandaTix.Code.Models;
using CefSharp.WinForms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        private sealed partial class PagedExportState
        {
            internal void Export()
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = Public.String6;
                dialog.FileName = LoadString(128694);
                // If the dialog is cancelled, the method returns before any request is sent.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The starting page comes from obj, the same query object that is updated and
                // reserialized after each successful page.
                int pageIndex = CheckData.Check_Int(obj[LoadString(49962)]);
                int pageSize = CheckData.Check_Int(obj[LoadString(40020)]);
                string fileName = dialog.FileName;

                // The export table has eight string columns, and each one has a header entry
                // below. ImportRow copies values only into columns whose names match, so any extra
                // fields from the server are dropped.
                DataTable table = new DataTable();
                table.Columns.Add(new DataColumn(LoadString(44804), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(141968), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(141986), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(142002), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(128772), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(128796), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(128824), typeof(string)));
                table.Columns.Add(new DataColumn(LoadString(17564), typeof(string)));

                bool hasMore = true;
                List<OperatorItem> operators = SettingCacheManager.GetOperatorList(null);
                while (hasMore)
                {
                    string[] statusNames = new string[] { LoadString(142016), LoadString(142024), LoadString(142030) };
                    // The flag is cleared at the start of each pass and only set again after a
                    // successful page. An HTTP error, an unreadable reply or an error code ends
                    // the loop, but the rows already gathered are still saved.
                    hasMore = false;
                    string url = Config.ServerURL + LoadString(141444);
                    // The body is request.json, which is rewritten below with the advanced page index,
                    // so each pass requests the next page.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(request.json));
                    bool succeeded = false;
                    Newtonsoft.Json.Linq.JObject response = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        response = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (response != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(response[LoadString(11262)]);
                            if (code == EnumErrorCode.success)
                            {
                                succeeded = true;
                            }
                            if (succeeded)
                            {
                                int total = CheckData.Check_Int(response[LoadString(11286)][LoadString(129058)]);
                                // For example, with a total of 45 and a page size of 20, the page
                                // count is ceil(2.25) = 3.
                                int pageCount = (int)Math.Ceiling((double)total / (double)pageSize);
                                DataTable page = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(CheckData.Check_String(response[LoadString(11286)][LoadString(129072)]));
                                if (page != null && page.Rows.Count > 0)
                                {
                                    // The server rows do not include these three columns, so they
                                    // are added here to hold the resolved names and the status
                                    // text.
                                    page.Columns.Add(LoadString(128796));
                                    page.Columns.Add(LoadString(128824));
                                    page.Columns.Add(LoadString(141968));
                                    for (int index = 0; index < page.Rows.Count; index++)
                                    {
                                        DataRow row = page.Rows[index];
                                        // Every operator is checked, with no early exit, and the
                                        // two id fields are matched separately. A row whose id
                                        // matches no operator leaves that name column empty.
                                        foreach (OperatorItem item in operators)
                                        {
                                            if (CheckData.Check_Int(row[LoadString(54220)]) == item.id)
                                            {
                                                row[LoadString(128796)] = item.operatorname;
                                            }
                                            if (CheckData.Check_Int(row[LoadString(17836)]) == item.id)
                                            {
                                                row[LoadString(128824)] = item.operatorname;
                                            }
                                        }
                                        // The raw status value is used as an index into the
                                        // three-entry name array, so only 0, 1 or 2 can be mapped.
                                        row[LoadString(141968)] = statusNames[CheckData.Check_Int(row[LoadString(142036)])];
                                        table.ImportRow(row);
                                    }
                                }
                                else
                                {
                                    // An empty page adds one blank row, which also means the save
                                    // step below is not skipped.
                                    DataRow emptyRow = table.NewRow();
                                    table.Rows.Add(emptyRow);
                                }
                                pageIndex++;
                                SetValue(obj, LoadString(49962), ToToken(pageIndex));
                                request.json = (string)Serialize(obj);
                                // If paging started at 1 with 3 pages, the index becomes 2, 3 and
                                // then 4, and the loop stops after the third request. The second
                                // condition limits any export to page 20.
                                if (pageIndex <= pageCount && pageIndex <= 20)
                                {
                                    hasMore = true;
                                }
                            }
                        }
                    }
                    // The one-second pause runs after every pass, including the last one and any
                    // failed one.
                    Sleep(1000);
                }

                bool saved = false;
                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers.Add(LoadString(44804), LoadString(142046));
                headers.Add(LoadString(141968), LoadString(142058));
                headers.Add(LoadString(141986), LoadString(142066));
                headers.Add(LoadString(142002), LoadString(142074));
                headers.Add(LoadString(128772), LoadString(129154));
                headers.Add(LoadString(128796), LoadString(129166));
                headers.Add(LoadString(128824), LoadString(129178));
                headers.Add(LoadString(17564), LoadString(129206));
                // Nothing is written when no rows were collected, and in that case the failure
                // script runs.
                if (table != null && table.Rows.Count > 0)
                {
                    saved = NPOIHelper.PageSaveToXls(fileName, table, headers);
                }
                if (saved)
                {
                    RunScript(request.owner.parentForm, Concat(LoadString(103900), SettingString51(), LoadString(19316)));
                    return;
                }
                RunScript(request.owner.parentForm, Concat(LoadString(102950), SettingString52(), LoadString(19316)));
            }

            private static string LoadString(int id)
            {
                // Looks up the string registered under the given numeric id by passing the id to
                // an external lookup method.
                return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
            }
        }
    }
}
