/*
 * Reads and writes per-account DSItem records in a SQLite file, DS.db, under Config.AllCacheDir.
 * The constructor builds the connection string once; the read and add methods each check it is
 * non-empty, take a lock, open a DapperHelper connection, close it, then release the lock. The
 * static reader-writer lock is shared by every DSData instance. Failures are logged rather than
 * thrown, so callers see only a null item or a false result. RemoveDSFile deletes the database
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Dapper;
using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Code.Data
{
    public class DSData : BaseData
    {
        /// <summary>
        /// Static, so one lock guards the file for all instances: reads may overlap each other,
        /// while a write excludes all other reads and writes.
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim _LockSlim = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 服务器缓存库: DS.db in the accounts' cache folder, where RemoveDSFile looks for it.
        /// </summary>
        public DSData()
        {
            // The connection string may end up empty; GetDSItem and AddDSItem test for that and
            // only log if it is.
            _ConnectionString = GetSQLiteConnectionString(GetSqliteFile("DS.db", "DS.db", Config.AllCacheDir + "\\"));
        }

        /// <summary>
        /// 删除DS.db文件
        /// </summary>
        public void RemoveDSFile()
        {
            // This resolves to the same DS.db path the constructor uses; the deletion does not
            // take _LockSlim.
            string path = Path.Combine(Config.AllCacheDir, "DS.db");
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 获取DS数据
        /// </summary>
        /// <returns></returns>
        public DSItem GetDSItem(long accountid)
        {
            // Stays null when the connection string is empty, no row matches, or the query throws.
            DSItem item = null;
            bool b = string.IsNullOrEmpty(_ConnectionString);
            if (!b)
            {
                try
                {
                    _LockSlim.EnterReadLock();
                    // Column a is matched against the account id; QueryFirstOrDefault gives the
                    // first matching row or null.
                    string strSql = "select * from ds where a = @a";
                    DapperHelper conn = new DapperHelper(_ConnectionString, Providers.SQLite);
                    try
                    {
                        var p = new Dictionary<string, object>();
                        p.Add("a", accountid);
                        try
                        {
                            item = conn.QueryFirstOrDefault<DSItem>(strSql, p);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("读取DSItem数据失败" + ex.ToString());
                        }
                    }
                    finally
                    {
                        // Closing in finally releases the connection even when the query fails,
                        // and before the read lock is released.
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("读取DSItem数据失败" + ex.ToString());
                }
                finally
                {
                    _LockSlim.ExitReadLock();
                }
            }
            else
            {
                LogHelper.Log("DSData-sqlite数据库未创建");
            }
            return item;
        }

        /// <summary>
        /// 增加数据
        /// </summary>
        /// <returns></returns>
        public bool AddDSItem(DSItem item)
        {
            bool result = false;
            // A null item returns false without logging anything.
            if (item == null)
            {
                return result;
            }
            if (!string.IsNullOrEmpty(_ConnectionString))
            {
                try
                {
                    _LockSlim.EnterWriteLock();
                    DapperHelper conn = new DapperHelper(_ConnectionString, Providers.SQLite);
                    try
                    {
                        try
                        {                            
                            // SQLite's "replace into" deletes any row that conflicts on a unique
                            // key and inserts the new one, so adding an item for an existing key
                            // overwrites it; parameter values are bound from the item's
                            // properties.
                            string strSql = "replace into ds" + DapperHelper.CompileInsert<DSItem>(item, null, null);
                            conn.Execute(strSql, item);
                            // Set only once Execute returns without throwing.
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("写入DSItem出错" + ex.ToString());
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("写入DSItem出错" + ex.ToString());
                }
                finally
                {
                    _LockSlim.ExitWriteLock();
                }
            }
            else
            {
                LogHelper.Log("AddDSItem-sqlite数据库未创建");
            }
            return result;
        }
    }
}
