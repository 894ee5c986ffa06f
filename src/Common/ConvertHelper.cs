using System.Collections.Generic;
using System.Data;

namespace LandaTix.Code.Common
{
    public static class ConvertHelper<T> where T : new()
    {
        /// <summary>
        /// Each row as a model, columns matched to properties by name.
        /// </summary>
        public static List<T> DataTableToList(DataTable table)
        {
            List<T> list = new List<T>();
            if (table == null)
                return list;
            foreach (DataRow row in table.Rows)
                list.Add(CheckData.RowToModel<T>(row));
            return list;
        }
    }
}
