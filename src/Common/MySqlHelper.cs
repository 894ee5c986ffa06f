using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// MySQL 数据库查询: runs sql on the MySQL/MariaDB database that the setting
    /// Res.Editon.MySqlConnectionString names (its tables: MySqlHelper.sql beside this file); a
    /// "{i}" in the text stands for the i-th entry of the parameters, in order. A statement that
    /// fails is logged and gives an empty list.
    /// </summary>
    public class MySqlHelper
    {
        private readonly string _ConnectionString = LandaTix.Res.Editon.MySqlConnectionString;

        public IEnumerable<T> Find<T>(string sql, Dictionary<string, object> parameters)
        {
            try
            {
                var names = new List<string>(parameters.Keys);
                var args = new Dictionary<string, object>();
                string text = Regex.Replace(sql, @"\{(\d+)\}", m =>
                {
                    int i = int.Parse(m.Groups[1].Value);
                    args["p" + i] = parameters[names[i]];
                    return "@p" + i;
                });
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.MySql);
                try
                {
                    return dh.QueryList<T>(text, args);
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("MySqlHelper.Find:" + ex.ToString());
                return new List<T>();
            }
        }

        /// <summary>
        /// 读取首行的一列: the value of column in the first row that sql gives, or null.
        /// </summary>
        public object SelectSingleRowData(string sql, string column)
        {
            foreach (IDictionary<string, object> row in Find<dynamic>(sql, new Dictionary<string, object>()))
                return row[column];
            return null;
        }
    }
}
