using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LandaTix.Code.Data;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 本地数据库查询: runs sql on the operator's local database (LocalSetting.db); a "{i}" in the
    /// text stands for the i-th entry of the parameters, in order. Without the database (its key
    /// is a hidden string) it logs and returns an empty list.
    /// </summary>
    public class MySqlHelper : BaseData
    {
        public MySqlHelper()
        {
            _ConnectionString = GetSQLiteConnectionString(GetSqliteFile("LocalSetting.db", "LocalSetting.db", Config.AllCacheDir + "\\"));
        }

        public IEnumerable<T> Find<T>(string sql, Dictionary<string, object> parameters)
        {
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return new List<T>();
            }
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
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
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
    }
}
