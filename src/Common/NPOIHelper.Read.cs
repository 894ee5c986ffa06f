using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Excel 读取 (NPOI): the first sheet of an .xls or .xlsx as a table.
    /// </summary>
    public static partial class NPOIHelper
    {
        /// <summary>
        /// The sheet's first row gives the column names, the rows below it the data. sheetName
        /// null reads the first sheet.
        /// </summary>
        public static DataTable ReadToDataTable(string fileName, string sheetName)
        {
            DataTable table = new DataTable();
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                IWorkbook workbook = WorkbookFactory.Create(fs);
                ISheet sheet = sheetName == null ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName);
                if (sheet == null)
                    return table;
                IRow header = sheet.GetRow(sheet.FirstRowNum);
                if (header == null)
                    return table;
                for (int c = 0; c < header.LastCellNum; c++)
                {
                    ICell cell = header.GetCell(c);
                    table.Columns.Add(cell == null ? "Column" + c : cell.ToString());
                }
                DataFormatter formatter = new DataFormatter();
                for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    DataRow dr = table.NewRow();
                    for (int c = 0; c < table.Columns.Count; c++)
                    {
                        ICell cell = row.GetCell(c);
                        dr[c] = cell == null ? string.Empty : formatter.FormatCellValue(cell);
                    }
                    table.Rows.Add(dr);
                }
            }
            return table;
        }
    }
}
