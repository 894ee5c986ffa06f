using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// SQLite帮助类: runs statements through a command whose connection the caller has set and
    /// opened (and closes). Each call replaces the command's text and parameters. Errors are
    /// thrown to the caller, which logs them and rolls back.
    /// </summary>
    public class SQLiteHelper
    {
        private readonly SQLiteCommand _Command;
        private SQLiteTransaction _Transaction;

        public SQLiteHelper(SQLiteCommand cmd)
        {
            if (cmd == null)
                throw new ArgumentNullException("cmd");
            _Command = cmd;
        }

        /// <summary>
        /// 开始事务 on the command's connection; the statements that follow run inside it until
        /// Commit or Rollback.
        /// </summary>
        public void BeginTransaction()
        {
            _Transaction = _Command.Connection.BeginTransaction();
            _Command.Transaction = _Transaction;
        }

        /// <summary>
        /// 提交事务. If the commit throws, the transaction is kept so that Rollback can still undo it.
        /// </summary>
        public void Commit()
        {
            if (_Transaction == null)
                throw new InvalidOperationException("没有开始事务");
            _Transaction.Commit();
            EndTransaction();
        }

        /// <summary>
        /// 回滚事务. Does nothing when no transaction is pending, so it is safe in a catch block.
        /// </summary>
        public void Rollback()
        {
            if (_Transaction == null)
                return;
            try
            {
                // A transaction that has already ended has no connection.
                if (_Transaction.Connection != null)
                    _Transaction.Rollback();
            }
            finally
            {
                EndTransaction();
            }
        }

        private void EndTransaction()
        {
            _Command.Transaction = null;
            _Transaction.Dispose();
            _Transaction = null;
        }

        /// <summary>
        /// 执行语句, returning the number of rows it changed.
        /// </summary>
        /// <param name="sql">SQL with @name parameters</param>
        /// <param name="dic">parameter name (with its @) → value; null values are stored as NULL</param>
        public int Execute(string sql, Dictionary<string, object> dic = null)
        {
            Prepare(sql, dic);
            return _Command.ExecuteNonQuery();
        }

        /// <summary>
        /// 查询, returning every row in a DataTable (with no rows when nothing matches).
        /// </summary>
        /// <param name="sql">SQL with @name parameters</param>
        /// <param name="dic">parameter name (with its @) → value; or null</param>
        public DataTable Select(string sql, Dictionary<string, object> dic = null)
        {
            Prepare(sql, dic);
            DataTable dt = new DataTable();
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(_Command))
            {
                da.Fill(dt);
            }
            return dt;
        }

        private void Prepare(string sql, Dictionary<string, object> dic)
        {
            _Command.CommandType = CommandType.Text;
            _Command.CommandText = sql;
            _Command.Parameters.Clear();
            if (dic == null)
                return;
            foreach (KeyValuePair<string, object> kv in dic)
                _Command.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
        }

        /// <summary>
        /// 修改数据库密码: opens the database file with oldPassword and re-encrypts it with
        /// newPassword (an empty one removes the encryption; an empty oldPassword opens it as a plain
        /// file). Returns false, after logging, when the file cannot be opened with oldPassword or
        /// the SQLite library in use has no encryption (no sqlite3_key/sqlite3_rekey).
        /// </summary>
        /// <param name="fileName">数据库文件</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="oldPassword">原密码</param>
        public static bool ResetPassword(string fileName, string newPassword, string oldPassword)
        {
            try
            {
                if (string.Equals(newPassword ?? string.Empty, oldPassword ?? string.Empty, StringComparison.Ordinal))
                    return true;
                SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
                sb.DataSource = fileName;
                sb.Pooling = false;
                if (!string.IsNullOrEmpty(oldPassword))
                    sb.Password = oldPassword;
                using (SQLiteConnection conn = new SQLiteConnection(sb.ToString()))
                {
                    conn.Open();
                    conn.ChangePassword(string.IsNullOrEmpty(newPassword) ? null : newPassword);
                    conn.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("修改数据库密码失败：" + ex.ToString());
            }
            return false;
        }
    }
}
