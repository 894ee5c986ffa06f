using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Excel 导出 (NPOI)
    /// </summary>
    public static class NPOIHelper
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
                List<string> columns = new List<string>(headers.Keys);
                foreach (DataColumn column in table.Columns)
                    if (!columns.Contains(column.ColumnName))
                        columns.Add(column.ColumnName);
                IRow head = sheet.CreateRow(0);
                for (int c = 0; c < columns.Count; c++)
                    head.CreateCell(c).SetCellValue(headers.ContainsKey(columns[c]) ? headers[columns[c]] : columns[c]);
                for (int r = 0; r < table.Rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < columns.Count; c++)
                        row.CreateCell(c).SetCellValue(table.Columns.Contains(columns[c]) ? Convert.ToString(table.Rows[r][columns[c]]) : string.Empty);
                }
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
    }
}
