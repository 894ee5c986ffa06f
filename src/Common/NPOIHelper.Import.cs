/*
 * Converts between ADO.NET tables and spreadsheet files. Export writes every table of a DataSet
 * into one .xls workbook, with a header row of column names and every value stored as text. The
 * import helpers are string extension methods that read a file path into a DataTable whose values
 * are all strings.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Excel 读写 (NPOI): a data set's tables as the sheets of an .xls workbook, and a workbook's or a
    /// CSV file's first sheet as a table (the first row names the columns).
    /// </summary>
    public static partial class NPOIHelper
    {
        public static void DataSetToExcel(DataSet ds, string filename)
        {
            IWorkbook book = new HSSFWorkbook();
            foreach (DataTable dt in ds.Tables)
            {
                // An unnamed table gets a sheet name from the current sheet count; for example,
                // when one sheet already exists it becomes Sheet2.
                ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(dt.TableName) ? "Sheet" + (book.NumberOfSheets + 1) : dt.TableName);
                IRow head = sheet.CreateRow(0);
                for (int c = 0; c < dt.Columns.Count; c++)
                    head.CreateCell(c).SetCellValue(dt.Columns[c].ColumnName);
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    IRow row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < dt.Columns.Count; c++)
                        row.CreateCell(c).SetCellValue(Convert.ToString(dt.Rows[r][c]));
                }
            }
            // FileMode.Create overwrites an existing file.
            using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                book.Write(fs);
        }

        /// <summary>Excel 的第 sheet 个工作表</summary>
        public static object File2DataTable2003(this string filename, int sheet)
        {
            DataTable dt = new DataTable();
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // WorkbookFactory reads either .xls or .xlsx content; sheet is a zero-based index.
                ISheet s = WorkbookFactory.Create(fs).GetSheetAt(sheet);
                IRow head = s.GetRow(s.FirstRowNum);
                if (head == null) return dt;
                // LastCellNum is one past the last cell index. An empty header cell gets a name
                // like Column3, and repeated header text makes Columns.Add throw
                // DuplicateNameException.
                for (int c = 0; c < head.LastCellNum; c++)
                    dt.Columns.Add(head.GetCell(c)?.ToString() ?? "Column" + c);
                for (int r = s.FirstRowNum + 1; r <= s.LastRowNum; r++)
                {
                    IRow row = s.GetRow(r);
                    if (row == null) continue;
                    // Missing rows are skipped and missing cells become empty strings; cells to
                    // the right of the header's width are ignored.
                    dt.Rows.Add(Enumerable.Range(0, dt.Columns.Count).Select(c => (object)(row.GetCell(c)?.ToString() ?? string.Empty)).ToArray());
                }
            }
            return dt;
        }

        /// <summary>CSV 文件 (UTF-8, 逗号分隔) as a table named name</summary>
        public static DataTable File2DataTable2005_CSV2(this string filename, string name)
        {
            DataTable dt = new DataTable(name);
            string[] lines = File.ReadAllLines(filename, Encoding.UTF8);
            if (lines.Length == 0) return dt;
            // Each line is split on every comma. For example, with three header columns the line
            // a,b,c,d keeps a, b and c, while a shorter line leaves its remaining columns as
            // DBNull.
            foreach (string col in lines[0].Split(','))
                dt.Columns.Add(col.Trim());
            // Blank or whitespace-only lines are skipped.
            foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
                dt.Rows.Add(line.Split(',').Take(dt.Columns.Count).Cast<object>().ToArray());
            return dt;
        }

        /// <summary>写日志</summary>
        public static void Log(this string message)
        {
            LogHelper.Log(message);
        }
    }
}
