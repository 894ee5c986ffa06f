/*
 * Keeps a single SQLite file of local settings and saved login entries for all accounts, and reads
 * and writes it through DapperHelper. Every public method takes one process-wide reader/writer
 * lock around its database work: shared for reads, exclusive for writes. Each method opens and
 * closes its own helper connection. No method lets an exception escape its database work; failures
 * are logged and turned into a false, empty or null result. Settings read from the database are
 * merged with built-in zh-CN resource strings, and stored values win over those defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Code.Data
{
    public class LocalSettingData : BaseData
    {
        /// <summary>
        /// Static, so every instance shares it and they all serialise against the same database
        /// file; readers can overlap, but a writer excludes everyone.
        /// </summary>
        static ReaderWriterLockSlim _LockSlim;
        static LocalSettingData()
        {
            _LockSlim = new ReaderWriterLockSlim();
        }
        /// <summary>
        /// 本地设置库: one LocalSetting.db for every account, in the accounts' cache folder.
        /// </summary>
        public LocalSettingData()
        {
            // The connection string comes from the file located by GetSqliteFile under
            // Config.AllCacheDir. The methods check for an empty connection string before touching
            // the database, except UpdateLocalLoginItem.
            _ConnectionString = GetSQLiteConnectionString(GetSqliteFile("LocalSetting.db", "LocalSetting.db", Config.AllCacheDir + "\\"));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetLocalSetting(int op = 0)
        {
            // Always returns a dictionary, never null; on a missing connection string or any
            // failure the caller gets whatever was collected so far, possibly empty.
            Dictionary<string, string> d = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return d;
            }
            try
            {
                _LockSlim.EnterReadLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    // An op of 0 or less reads every row; a positive op adds a filter. For
                    // example, op=3 gives "... WHERE op=3". The value is an int, so only digits
                    // are appended.
                    string sql = "SELECT * FROM LocalSettingItem" + (op > 0 ? " WHERE op=" + op.ToString() : "");
                    List<LocalSettingItem> list = dh.QueryList<LocalSettingItem>(sql, null);
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            // If several rows share a name (for example the same name under
                            // different op values), the first row returned is kept and later ones
                            // are ignored.
                            if (!d.ContainsKey(item.name))
                                d[item.name] = item.value;
                        }
                    }
                    // Resource strings act as defaults. They are added only for keys the database
                    // did not supply, so a stored value overrides the built-in one. A null
                    // resource value becomes an empty string.
                    var resourceSet = Res.Default.ResourceManager.GetResourceSet(new CultureInfo("zh-CN"), true, true);
                    if (resourceSet != null)
                    {
                        foreach (DictionaryEntry v in resourceSet)
                        {
                            if (!d.ContainsKey(v.Key.ToString()))
                                d[v.Key.ToString()] = v.Value == null ? string.Empty : v.Value.ToString();
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取本地缓存数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("获取本地缓存数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return d;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddLocalSetting(List<LocalSettingItem> list)
        {
            // Stays false for an empty list, because the loop never runs and nothing is committed.
            // Otherwise it holds the result of the last row attempted.
            bool p = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return p;
            }
            if (list == null)
                return p;
            try
            {
                // The write lock is held for the whole transaction, so no reader sees a
                // half-written batch from this class.
                _LockSlim.EnterWriteLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                dh.Open();
                var t = dh.BeginTransaction();
                try
                {
                    foreach (var item in list)
                    {
                        // REPLACE INTO makes this an upsert: a row that conflicts on a unique key
                        // is removed and the new one inserted. name and op are always written. The
                        // other column names and their "@"-prefixed parameter names come from
                        // CompileInsert on the same item, so the two lists line up.
                        p = dh.Execute("REPLACE INTO LocalSettingItem(name,op," + DapperHelper.CompileInsert<LocalSettingItem>(item) + ")" + " VALUES(@name,@op," + DapperHelper.CompileInsert<LocalSettingItem>(item, "@") + ")", item) > 0;
                        // Stops at the first row that affects nothing. In that case the
                        // transaction is not committed, so no row from this batch is committed.
                        if (!p)
                            break;
                    }
                    if (p)
                        t.Commit();
                }
                catch (Exception e)
                {
                    // Any exception during the batch rolls back every row written so far.
                    t.Rollback();
                    LogHelper.Log("添加本地缓存数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("添加本地缓存数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return p;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddOrUpdateLocalSetting(LocalSettingItem item)
        {
            bool flag = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return flag;
            }
            try
            {
                _LockSlim.EnterWriteLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    // This is the single-row form of the batch upsert in AddLocalSetting. It runs
                    // without an explicit transaction and returns true when the statement reports
                    // at least one affected row.
                    flag = dh.Execute("REPLACE INTO LocalSettingItem(name,op,"
                        + DapperHelper.CompileInsert<LocalSettingItem>(item) + ")"
                        + " VALUES(@name,@op," + DapperHelper.CompileInsert<LocalSettingItem>(item, "@") + ")", item) > 0;
                }
                catch (Exception e)
                {
                    LogHelper.Log("添加本地缓存数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("添加本地缓存数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return flag;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddLocalLoginItem(LocalLoginItem item)
        {
            bool flag = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return flag;
            }
            try
            {
                _LockSlim.EnterWriteLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    // Same upsert pattern, keyed by accountid. Saving an account that is already
                    // stored replaces its row instead of adding a second one.
                    flag = dh.Execute("REPLACE INTO LocalLoginItem(accountid,"
                        + DapperHelper.CompileInsert<LocalLoginItem>(item) + ")"
                        + " VALUES(@accountid," + DapperHelper.CompileInsert<LocalLoginItem>(item, "@") + ")", item) > 0;
                }
                catch (Exception e)
                {
                    LogHelper.Log("添加本地登录帐号数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("添加本地登录帐号数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return flag;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<LocalLoginItem> GetLocalLoginList()
        {
            // Returns null when there is no connection string or the query throws. Otherwise it
            // returns whatever QueryList produced.
            List<LocalLoginItem> list = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return list;
            }
            try
            {
                _LockSlim.EnterReadLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    string sql = "SELECT * FROM LocalLoginItem";
                    list = dh.QueryList<LocalLoginItem>(sql, null);
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取本地登录帐号列表数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("获取本地登录帐号列表数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return list;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DelLocalLoginItem(int accountid)
        {
            bool flag = false;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return flag;
            }
            try
            {
                _LockSlim.EnterWriteLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    // accountid is an int, so the statement can only contain digits after
                    // "accountid=". The result is true only if at least one row was actually
                    // deleted; a missing account gives false.
                    flag = dh.Execute("DELETE FROM LocalLoginItem WHERE accountid=" + accountid.ToString(), null) > 0;
                }
                catch (Exception e)
                {
                    LogHelper.Log("删除本地登录帐号数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("删除本地登录帐号数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return flag;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalLoginItem GetLocalLoginItem(int accountid)
        {
            // Stays null when there is no connection string, when no row matches, or when the
            // query fails.
            LocalLoginItem li = null;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return li;
            }
            try
            {
                _LockSlim.EnterReadLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    string sql = "SELECT * FROM LocalLoginItem WHERE accountid=" + accountid.ToString();
                    li = dh.QueryFirstOrDefault<LocalLoginItem>(sql, null);
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取本地登录帐号数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("获取本地登录帐号数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return li;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLocalLoginPassword(int accountid, string name)
        {
            // Starts as an empty string, which is what the caller gets when there is no connection
            // string or the query throws.
            string pwd = string.Empty;
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("本地缓存数据库初始化失败");
                return pwd;
            }
            try
            {
                _LockSlim.EnterReadLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                try
                {
                    // Both accountid and name must match. Unlike the other lookups, this one
                    // passes its values as parameters instead of concatenating them.
                    string sql = "SELECT password FROM LocalLoginItem WHERE accountid=@accountid AND name=@name";
                    pwd = dh.QueryFirstOrDefault<string>(sql, new
                    {
                        accountid = accountid,
                        name = name
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("获取本地登录帐号密码失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("获取本地登录帐号密码失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return pwd;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateLocalLoginItem(int accountid, Dictionary<string, object> dic)
        {
            // Unlike the other methods, this one does not check for an empty connection string
            // first. A bad connection string instead surfaces as an exception that is logged, and
            // the method returns false.
            bool p = false;
            try
            {
                _LockSlim.EnterWriteLock();
                DapperHelper dh = new DapperHelper(_ConnectionString, Providers.SQLite);
                dh.Open();
                try
                {
                    // dic maps column names to new values and is applied to the row whose
                    // accountid matches. The result is true only if at least one row changed, so
                    // an unknown accountid gives false.
                    p = dh.Update<LocalLoginItem>(dic, "accountid", accountid) > 0;
                }
                catch (Exception e)
                {
                    LogHelper.Log("更新本地登录帐号数据失败：" + e.ToString());
                }
                finally
                {
                    dh.Close();
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("更新本地登录帐号数据失败：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return p;
        }
    }
}
