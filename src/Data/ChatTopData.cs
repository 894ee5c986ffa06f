/*
 * Stores the pinned-chat records for visitors in a SQLite file named ChatTop.db and reads them
 * back. Every instance shares one static reader-writer lock, so within the process the two write
 * methods run one at a time while the three queries may overlap each other. Each call opens its
 * own connection, runs one statement through SQLiteHelper and closes the connection. Failures are
 * logged and reported as false or null rather than thrown, and an empty connection string makes
 * every method return at once.
 */
using Dapper;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using System.Threading;

namespace LandaTix.Code.Data
{
    /// <summary>
    /// 置顶聊天对象管理
    /// </summary>
    public class ChatTopData:BaseData
    {
        /// <summary>
        /// Static, so every ChatTopData instance in the process takes the same lock on the one
        /// database file, whichever object made the call.
        /// </summary>
        private static ReaderWriterLockSlim _LockSlim = null;
        static ChatTopData()
        {
            _LockSlim = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 置顶库: ChatTop.db in the current account's cache folder.
        /// </summary>
        public ChatTopData()
        {
            // GetSqliteFile and GetSQLiteConnectionString come from BaseData; if they yield an
            // empty string, each method below logs and returns false or null without touching the
            // database.
            _ConnectionString = GetSQLiteConnectionString(GetSqliteFile("ChatTop.db", "ChatTop.db"));
        }

        /// <summary>
        /// 置顶或取消
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool SetChatTopItem(ChatTopItem item)
        {
            // Stays false unless the commit succeeds, so callers can't tell a null item from a
            // database failure.
            bool bResult = false;

            //如果未能链接上数据库文件就不会继续
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("没有获取到数据库连接字符串。");
                return bResult;
            }

            if (item == null)
                return bResult;

            try
            {
                // The write lock keeps the read methods out until this upsert is committed or
                // rolled back.
                _LockSlim.EnterWriteLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        // The statement runs inside a transaction, so a failed Execute is rolled
                        // back in the catch below.
                        sh.BeginTransaction();

                        try
                        {
                            string sql = "";
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("@visitorid", item.visitorid);
                            dic.Add("@istop", item.istop);
                            dic.Add("@settime", item.settime);
                            dic.Add("@operatorid", item.operatorid);

                            // REPLACE deletes any existing row that clashes with the new one on a
                            // primary or unique key, then inserts it. Both pinning (istop set) and
                            // changing the settime of an already pinned visitor therefore go
                            // through this one statement.
                            sql = "REPLACE INTO ChatTop(visitorid,istop,settime,operatorid) VALUES(@visitorid,@istop,@settime,@operatorid)";

                            sh.Execute(sql, dic);

                            sh.Commit();

                            // Reached only after Commit returns; an exception from Execute or
                            // Commit jumps to the rollback below with bResult still false.
                            bResult = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ChatTopData.SetChatTopItem错误：" + ex.ToString());

                            sh.Rollback();
                        }
                        //关闭数据库
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the transaction, such as conn.Open on a missing or
                // locked file. No rollback is attempted here.
                LogHelper.Log("ChatTopData.SetChatTopItem错误：" + ex.ToString());
            }
            finally
            {
                // Runs on every path after the try, including the early returns from inside it.
                _LockSlim.ExitWriteLock();
            }


            return bResult;
        }

        /// <summary>
        /// 取消置顶
        /// </summary>
        /// <param name="visitorid"></param>
        public bool RemoveChatTopItem(string visitorid)
        {
            // True means the DELETE committed, not that a row existed. Deleting a visitorid with
            // no row still returns true.
            bool bResult = false;

            //如果未能链接上数据库文件就不会继续
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("没有获取到数据库连接字符串。");
                return bResult;
            }

            try
            {
                _LockSlim.EnterWriteLock();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        sh.BeginTransaction();

                        try
                        {
                            // Removes the row outright instead of storing istop as false.
                            // GetChatTopItem then returns null for this visitor rather than an
                            // unpinned item.
                            string sql = "DELETE FROM ChatTop WHERE visitorid=@visitorid";
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("@visitorid", visitorid);

                            sh.Execute(sql, dic);

                            sh.Commit();

                            bResult = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ChatTopData.RemoveChatTopItem错误：" + ex.ToString());

                            sh.Rollback();
                        }
                        //关闭数据库
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChatTopData.RemoveChatTopItem错误：" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }


            return bResult;
        }

        /// <summary>
        /// 查询置顶项
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        public ChatTopItem GetChatTopItem(string visitorid)
        {
            ChatTopItem result = null;
            //如果未能链接上数据库文件就不会继续
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("没有获取到数据库连接字符串。");
                return result;
            }
            
            try
            {
                // A read lock, so several lookups can run together but none overlaps
                // SetChatTopItem or RemoveChatTopItem.
                _LockSlim.EnterReadLock();
                string sql = @"SELECT * FROM ChatTop WHERE visitorid=@visitorid";

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("@visitorid", visitorid);

                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        try
                        {
                            DataTable dt = sh.Select(sql, dic);
                            // Only the first matching row is mapped. No match, a null table or a
                            // query error all leave result null.
                            if (dt != null && dt.Rows.Count > 0)
                                result = CheckData.RowToModel<ChatTopItem>(dt.Rows[0]);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ChatTopData.GetChatTopItem错误：" + ex.ToString());
                        }

                        //关闭数据库
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChatTopData.GetChatTopItem错误：" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return result;
        }

        /// <summary>
        /// 查询所有的置顶项
        /// </summary>
        /// <param name="maxcount"></param>
        /// <returns></returns>
        public DataTable GetChatTopItemTable(int maxcount = 500)
        {
            DataTable result = null;
            //如果未能链接上数据库文件就不会继续
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("没有获取到数据库连接字符串。");
                return result;
            }

            try
            {
                _LockSlim.EnterReadLock();
                // maxcount is an int appended to the text, so the default gives "LIMIT 0,500":
                // offset 0, at most 500 rows, largest settime first. In SQLite a negative count
                // means no upper bound, so maxcount = -1 returns every row.
                string sql = @"SELECT * FROM ChatTop ORDER BY settime DESC LIMIT 0," + maxcount.ToString();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        try
                        {
                            // Returned unchanged from SQLiteHelper.Select. If Select throws, the
                            // method returns null instead of an empty table.
                            result = sh.Select(sql);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ChatTopData.GetChatTopItemTable错误：" + ex.ToString());
                        }

                        //关闭数据库
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChatTopData.GetChatTopItemTable错误：" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            
            return result;
        }

        /// <summary>
        /// 查询所有的置顶项
        /// </summary>
        /// <param name="maxcount"></param>
        /// <returns></returns>
        public List<ChatTopItem> GetChatTopList(int maxcount = 500)
        {
            List<ChatTopItem> result = null;
            //如果未能链接上数据库文件就不会继续
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("没有获取到数据库连接字符串。");
                return result;
            }

            try
            {
                _LockSlim.EnterReadLock();
                // Same query and row limit as GetChatTopItemTable, so both methods return the same
                // rows in the same order.
                string sql = @"SELECT * FROM ChatTop ORDER BY settime DESC LIMIT 0," + maxcount.ToString();

                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;

                        SQLiteHelper sh = new SQLiteHelper(cmd);
                        try
                        {
                            // Rows become ChatTopItem objects through ConvertHelper. An error in
                            // Select or in the conversion is logged and leaves the result null, so
                            // callers must handle null as well as an empty list.
                            result = ConvertHelper<ChatTopItem>.DataTableToList(sh.Select(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("ChatTopData.GetChatTopList错误：" + ex.ToString());
                        }

                        //关闭数据库
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChatTopData.GetChatTopList错误：" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return result;
        }

    }
}
