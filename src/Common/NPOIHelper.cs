/*
 * Writes tabular data to Excel sheets with NPOI. PageSaveToXls takes a DataTable, while
 * DataSaveToXls takes a list of objects and reads the properties named by a dictionary's keys.
 * Both build the whole workbook in memory and only then write it to the file. Any exception is
 * logged and returned as false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Excel 导出 (NPOI)
    /// </summary>
    public static partial class NPOIHelper
    {
        /// <summary>
        /// 把表格存为 .xls: the first row holds the headers' texts (a column without one keeps its
        /// name), then a row for each of the table's rows, in the headers' order.
        /// </summary>
        public static bool PageSaveToXls(string fileName, DataTable table, Dictionary<string, string> headers)
        {
            try
            {
                HSSFWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Sheet1");
                // Column order comes first from the headers' keys, then from any table columns
                // they miss. For example, headers {b:"B"} and table columns a, b give the order b,
                // a. A header key with no matching table column still gets a column, and its cells
                // are left empty.
                List<string> columns = new List<string>(headers.Keys);
                foreach (DataColumn column in table.Columns)
                    if (!columns.Contains(column.ColumnName))
                        columns.Add(column.ColumnName);
                IRow head = sheet.CreateRow(0);
                for (int c = 0; c < columns.Count; c++)
                    head.CreateCell(c).SetCellValue(headers.ContainsKey(columns[c]) ? headers[columns[c]] : columns[c]);
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    // The offset of one keeps row 0 for the headers.
                    IRow row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < columns.Count; c++)
                        row.CreateCell(c).SetCellValue(table.Columns.Contains(columns[c]) ? Convert.ToString(table.Rows[r][columns[c]]) : string.Empty);
                }
                // FileMode.Create replaces an existing file. Because writing happens only after
                // every cell is filled, a failure while filling leaves that file as it was.
                using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    workbook.Write(stream);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("NPOIHelper.PageSaveToXls:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 把列表写入Excel: the first row holds the column titles (dic values), each item one row of
        /// the properties named by dic keys; .xlsx by its extension, else .xls.
        /// </summary>
        public static bool DataSaveToXls<T>(string fileName, List<T> list, Dictionary<string, string> dic)
        {
            try
            {
                // The extension check ignores case, so ".XLSX" also gets the XSSF (.xlsx) format.
                IWorkbook workbook = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Sheet1");
                IRow header = sheet.CreateRow(0);
                int col = 0;
                // Titles and keys enumerate the same dictionary, so header cell i lines up with
                // key i in each data row.
                foreach (var title in dic.Values)
                    header.CreateCell(col++).SetCellValue(title);
                for (int i = 0; i < list.Count; i++)
                {
                    IRow row = sheet.CreateRow(i + 1);
                    col = 0;
                    foreach (var key in dic.Keys)
                    {
                        var property = typeof(T).GetProperty(key);
                        // A key that names no public property of T, or a null value, gives an
                        // empty cell.
                        row.CreateCell(col++).SetCellValue(property == null ? string.Empty : Convert.ToString(property.GetValue(list[i])));
                    }
                }
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("DataSaveToXls:" + fileName + " " + ex.ToString());
                return false;
            }
        }
    }
}
