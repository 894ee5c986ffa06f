using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Excel导出 (NPOI)
    /// </summary>
    public static class NPOIHelper
    {
        /// <summary>
        /// 把列表写入Excel: the first row holds the column titles (dic values), each item one row of
        /// the properties named by dic keys; .xlsx by its extension, else .xls.
        /// </summary>
        public static bool DataSaveToXls<T>(string fileName, List<T> list, Dictionary<string, string> dic)
        {
            try
            {
                IWorkbook workbook = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Sheet1");
                IRow header = sheet.CreateRow(0);
                int col = 0;
                foreach (var title in dic.Values)
                    header.CreateCell(col++).SetCellValue(title);
                for (int i = 0; i < list.Count; i++)
                {
                    IRow row = sheet.CreateRow(i + 1);
                    col = 0;
                    foreach (var key in dic.Keys)
                    {
                        var property = typeof(T).GetProperty(key);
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
