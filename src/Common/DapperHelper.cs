using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Dapper;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Dapper帮助类: one connection per instance, opened by <see cref="Open"/> or, for a single
    /// statement, by Dapper itself (it opens a closed connection and closes it again). Statements
    /// run inside the transaction from <see cref="BeginTransaction"/> until it is committed or
    /// rolled back. Errors are thrown to the caller, which logs them.
    /// </summary>
    public class DapperHelper
    {
        /// <summary>
        /// Columns of each table (named after its model class) that the callers write themselves
        /// before the column list from <see cref="CompileInsert{T}"/>: the key that REPLACE
        /// matches an existing row on.
        /// </summary>
        private static readonly Dictionary<string, string[]> _KeyColumns = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "LocalSettingItem", new[] { "name", "op" } },
            { "LocalLoginItem", new[] { "accountid" } },
        };

        /// <summary>
        /// A column or table name that may be joined into SQL text.
        /// </summary>
        private static readonly Regex _NameRegex = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        private readonly IDbConnection _Connection;
        private IDbTransaction _Transaction;

        /// <summary>
        /// Creates the connection; nothing is opened yet.
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="provider">数据库类型</param>
        public DapperHelper(string connectionString, Providers provider)
        {
            switch (provider)
            {
                case Providers.SQLite:
                    _Connection = new SQLiteConnection(connectionString);
                    break;
                case Providers.MySql:
                    _Connection = new MySqlConnector.MySqlConnection(connectionString);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("provider", provider, "不支持的数据库类型");
            }
        }

        /// <summary>
        /// 打开连接 (does nothing when it is already open).
        /// </summary>
        public void Open()
        {
            if (_Connection.State != ConnectionState.Open)
                _Connection.Open();
        }

        /// <summary>
        /// 关闭连接. A transaction still pending is rolled back first.
        /// </summary>
        public void Close()
        {
            if (_Transaction != null)
            {
                _Transaction.Dispose();
                _Transaction = null;
            }
            _Connection.Close();
        }

        /// <summary>
        /// 开始事务, opening the connection if needed. Execute, QueryList, QueryFirstOrDefault and
        /// Update run inside it until the caller commits or rolls it back.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            Open();
            _Transaction = _Connection.BeginTransaction();
            return _Transaction;
        }

        /// <summary>
        /// The transaction statements join: the one from BeginTransaction while it is still
        /// pending (a committed or rolled back transaction has no connection any more), else null.
        /// </summary>
        private IDbTransaction CurrentTransaction
        {
            get
            {
                if (_Transaction != null && _Transaction.Connection == null)
                {
                    _Transaction.Dispose();
                    _Transaction = null;
                }
                return _Transaction;
            }
        }

        /// <summary>
        /// 执行语句, returning the number of rows it changed.
        /// </summary>
        /// <param name="sql">SQL with @name parameters</param>
        /// <param name="param">an object whose properties, or a Dictionary&lt;string, object&gt; whose keys, name the parameters; or null</param>
        public int Execute(string sql, object param)
        {
            return _Connection.Execute(sql, param, CurrentTransaction);
        }

        /// <summary>
        /// 查询列表: every row mapped to T by column name; an empty list, never null, when no row
        /// matches.
        /// </summary>
        public List<T> QueryList<T>(string sql, object param)
        {
            return _Connection.Query<T>(sql, param, CurrentTransaction).AsList();
        }

        /// <summary>
        /// 查询首行: the first row mapped to T (for a simple type such as string, the first column),
        /// or default(T) when no row matches.
        /// </summary>
        public T QueryFirstOrDefault<T>(string sql, object param)
        {
            return _Connection.QueryFirstOrDefault<T>(sql, param, CurrentTransaction);
        }

        /// <summary>
        /// 更新指定列: UPDATE the table named after T, setting each column in dic to its value, in
        /// the rows whose keyColumn equals keyValue. Returns the number of rows changed. The values
        /// are passed as parameters; column names must be plain identifiers.
        /// </summary>
        /// <param name="dic">column name → new value</param>
        /// <param name="keyColumn">the column the rows are picked by</param>
        /// <param name="keyValue">its value</param>
        public int Update<T>(Dictionary<string, object> dic, string keyColumn, object keyValue)
        {
            if (dic == null || dic.Count == 0)
                throw new ArgumentException("没有要更新的列", "dic");
            DynamicParameters p = new DynamicParameters();
            StringBuilder set = new StringBuilder();
            int i = 0;
            foreach (KeyValuePair<string, object> kv in dic)
            {
                if (i > 0)
                    set.Append(',');
                set.Append(CheckName(kv.Key)).Append("=@p").Append(i);
                p.Add("p" + i, kv.Value);
                i++;
            }
            p.Add("key", keyValue);
            string sql = "UPDATE " + CheckName(typeof(T).Name) + " SET " + set + " WHERE " + CheckName(keyColumn) + "=@key";
            return _Connection.Execute(sql, p, CurrentTransaction);
        }

        /// <summary>
        /// 拼接插入列: builds column text for an INSERT or REPLACE of T from T's public properties
        /// (only the type is read; the values are bound by Execute(sql, item)). A property named id
        /// is the table's own row id, which SQLite assigns, and is never listed.
        /// <para>prefix null: the whole "(a,b,...) values(@a,@b,...)" clause, to follow
        /// "replace into table".</para>
        /// <para>prefix not null (by default ""): only the comma-separated columns, each with prefix
        /// in front ("@" for the values list), leaving out the table's key columns, which the
        /// caller writes itself in front of the list: LocalSettingItem(name,op,...) and
        /// LocalLoginItem(accountid,...).</para>
        /// </summary>
        /// <param name="item">the row to be written</param>
        /// <param name="prefix">null for the whole clause; else the text put before each column</param>
        /// <param name="ignore">further columns to leave out, comma-separated; or null</param>
        public static string CompileInsert<T>(T item, string prefix = "", string ignore = null)
        {
            HashSet<string> skip = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "id" };
            if (!string.IsNullOrEmpty(ignore))
            {
                foreach (string name in ignore.Split(','))
                    skip.Add(name.Trim());
            }
            string[] keys;
            if (prefix != null && _KeyColumns.TryGetValue(typeof(T).Name, out keys))
                skip.UnionWith(keys);

            List<string> columns = new List<string>();
            foreach (PropertyInfo pi in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!pi.CanRead || pi.GetIndexParameters().Length > 0 || skip.Contains(pi.Name))
                    continue;
                columns.Add(CheckName(pi.Name));
            }
            if (prefix != null)
                return columns.Count == 0 ? string.Empty : prefix + string.Join("," + prefix, columns);
            return "(" + string.Join(",", columns) + ") values(@" + string.Join(",@", columns) + ")";
        }

        /// <summary>
        /// Returns name when it is a plain identifier, so that it can be joined into SQL text.
        /// </summary>
        private static string CheckName(string name)
        {
            if (name == null || !_NameRegex.IsMatch(name))
                throw new ArgumentException("无效的列名或表名：" + name);
            return name;
        }
    }
}
