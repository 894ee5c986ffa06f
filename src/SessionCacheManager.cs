/*
 * Keeps a process-wide, in-memory list of live visitor sessions, and stores and reads each
 * visitor's past sessions through TempCacheManager. One static ReaderWriterLockSlim guards all of
 * it. Lookups, listings, counts and history reads take the read lock. Adding, updating, clearing,
 * expiring and history writes take the write lock, so the list is never changed while another
 * thread is reading it. Sessions are keyed by visitorid, and ClearTimeoutSessions also clears the
 * messages of the sessions it removes through MessageCacheManager. Failures are logged and turned
 * into false, null, zero or the ids gathered so far rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LandaTix.Code.Client;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Code
{
    /// <summary>
    /// 访客端，对话记录就在这里
    /// </summary>
    public class SessionCacheManager
    {
        /// <summary>
        /// Shared by every method here, so a history-cache write also blocks readers of live
        /// sessions until it finishes.
        /// </summary>
        private static ReaderWriterLockSlim _LockSlim;
        /// <summary>
        /// Holds sessions in insertion order; AddSessionItem checks visitorid before adding, so
        /// that path keeps at most one session per visitor.
        /// </summary>
        private static List<SessionItem> Sessions;

        /// <summary>
        /// Runs once before the first static member is used, so the list and lock exist before any
        /// method touches them.
        /// </summary>
        static SessionCacheManager()
        {
            Sessions = null;
            Sessions = new List<SessionItem>();
            _LockSlim = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public static void Clear()
        {
            try
            {
                _LockSlim.EnterWriteLock();

                if (Sessions != null)
                {
                    Sessions.Clear();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.Clear错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取会话项
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        public static SessionItem GetSessionItem(string visitorid)
        {
            // Stays null both when no session matches and when the lookup throws, so callers see
            // the two cases alike.
            SessionItem item = null;

            _LockSlim.EnterReadLock();

            try
            {
                // Find is a linear scan that returns the first session whose visitorid matches.
                item = Sessions.Find(it=>it.visitorid==visitorid);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.GetSessionItem错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return item;
        }

        /// <summary>
        /// 获取会话列表
        /// </summary>
        /// <param name="func"></param>
        /// <param name="descending">默认按会话创建时间，升序</param>
        /// <returns></returns>
        public static List<SessionItem> GetSessionList(Func<SessionItem, bool> func = null, bool descending = false)
        {
            List<SessionItem> items = null;

            _LockSlim.EnterReadLock();

            try
            {
                /* List是非线程安全的集合类，在读取数据时，不要修改list。
                 * List：支持多个线程同时读取，但是另一个线程修改list会影响读取结果
                 */ 
                items = Sessions.Where(m=>func == null ? true : func(m)).ToList();

                // The filtered result is a new list, so callers can enumerate it after the lock is
                // released, but its elements are the same SessionItem objects the cache holds. A
                // null func keeps every session.
                if (!descending)
                {
                    // OrderBy is stable, so sessions with equal createtime keep their insertion
                    // order.
                    return items.OrderBy(m => m.createtime).ToList();
                }
                else
                {
                    return items.OrderByDescending(m => m.createtime).ToList();
                }
            }
            catch (Exception ex)
            {
                LandaTix.Code.Common.LogHelper.Log("SessionCacheManager.GetSessionList错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            // Reached only when filtering or sorting throws, for example inside func. Null marks
            // that failure, while no matches gives an empty list.
            return null;
        }

        /// <summary>
        /// 添加会话项
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ignoreexist">会话已存在时，是否更新。默认值，false</param>
        /// <returns></returns>
        public static bool AddSessionItem(SessionItem item,bool ignoreexist=false)
        {
            // Becomes true both when the item is added and when the visitorid is already present.
            // It is false only for null input or an exception.
            bool rs = false;
            SessionItem existItem;

            if (item == null) return rs;
            
            try
            {
                _LockSlim.EnterWriteLock();

                // Matches by visitorid only, so a second item for the same visitor is not added.
                existItem = Sessions.Find(m=>m.visitorid == item.visitorid);
                if (existItem == null)
                {
                    // The item is added before istop is set, and the list holds this same
                    // reference, so the flag below is visible through the list.
                    Sessions.Add(item);

                    //是否存在置顶访客
                    ChatTopItem topItem = (ChatTopItem)ChatTopCacheManager.GetCacheModel(item.visitorid);
                    // The pinned flag is copied only for newly added sessions; an existing session
                    // keeps its own istop.
                    if (topItem != null)
                        item.istop = topItem.istop;
                }
                else
                {
                    //默认会话已存在时，不更新
                    if(!ignoreexist)
                        existItem = item;
                }

                rs = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.AddSessionItem错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return rs;
        }

        /// <summary>
        /// 更新会话
        /// </summary>
        /// <param name="visitorid">访客唯一标识</param>
        /// <param name="dicUpdate">要更新的字段及其值</param>
        /// <returns></returns>
        public static bool UpdateSessionItem(string visitorid , Dictionary<string,object> dicUpdate)
        {
            // Stays false when no session has this visitorid or when the update throws.
            bool rs = false;
            try
            {
                _LockSlim.EnterWriteLock();

                //获取访客
                SessionItem item = Sessions.Find(m=>m.visitorid == visitorid);

                // Returning inside try still runs finally, so the write lock is released on this
                // path too.
                if (item == null)
                {
                    //没有找到，就返回
                    return rs;
                }
                else
                {
                    //更新会话
                    CheckData.ModifyModel<SessionItem>(item, dicUpdate);
                    rs = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.UpdateSessionItem错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return rs;
        }

        /// <summary>
        /// 获取会话数量
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static int GetSessionCount(Func<SessionItem,bool> func = null)
        {
            int num = 0;
            _LockSlim.EnterReadLock();

            try
            {
                // A null func counts every session; for example GetSessionCount(m => m.status ==
                // 0) counts only status-0 sessions.
                num = Sessions.Count(m => ((func == null) ? true : func(m)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.GetSessionCount错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return num;
        }

        /// <summary>
        /// 清空超时会话
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns>被清理掉的会话列表</returns>
        public static List<string> ClearTimeoutSessions(DateTime timeout)
        {
            // Collects the visitorids of removed sessions; it is returned empty when nothing has
            // timed out.
            List<string> visitorids = new List<string>();
            _LockSlim.EnterWriteLock();

            try
            {
                // Only sessions with status 0 and lastaccesstime at or before timeout expire. With
                // timeout set to now minus 30 minutes, a status-0 session last accessed 40 minutes
                // ago is removed and one accessed 20 minutes ago stays. ToList takes a snapshot
                // first, because removing from Sessions while the Where query is still enumerating
                // would throw. Expired sessions are processed oldest first.
                List<SessionItem> items = Sessions.Where(m => m.status == 0 && m.lastaccesstime <= timeout).OrderBy(m=>m.lastaccesstime).ToList();
                if (items.Count == 0) return visitorids;

                for (int i = 0; i < items.Count; i++)
                {
                    //清理消息
                    if (!visitorids.Contains(items[i].visitorid))
                    {
                        // The Contains check keeps each visitorid once in the result, even if two
                        // expired sessions share it.
                        visitorids.Add(items[i].visitorid);
                    }
                    Sessions.Remove(items[i]);
                    // If clearing messages throws, the loop stops. Sessions removed so far stay
                    // removed, and the ids gathered so far are returned.
                    MessageCacheManager.ClearMessages(items[i].sessionid ,items[i].visitorid);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.ClearTimeoutSessions错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return visitorids;
        }

        /// <summary>
        /// 缓存历史会话列表
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <param name="sessions">历史会话列表</param>
        /// <param name="expiry">缓存时间，单位：分钟</param>
        /// <returns></returns>
        public static bool CacheHistorySessions(string visitorid, List<ChatSessionItem> sessions, int expiry = 30)
        {
            // A null list returns false and leaves the cache as it was; an empty one is cached as empty.
            if (sessions == null) return false;

            try
            {
                _LockSlim.EnterWriteLock();

                // The key is built only from visitorid, so each visitor has one cached list.
                string cachekey = string.Format(GlobalData.CACHEKEY_HISTORYSESSION_LIST, visitorid);
                List<ChatSessionItem> items = TempCacheManager.Get<List<ChatSessionItem>>(cachekey);
                // When nothing is cached yet, the caller's own list object is what gets stored.
                if (items == null)
                {
                    items = sessions;
                }
                else
                {
                    //添加没有的会话
                    foreach (ChatSessionItem item in sessions)
                    {
                        // Entries are matched by sessionid: new ones are appended, cached ones
                        // replaced.
                        ChatSessionItem existitem = items.Find(m => m.sessionid == item.sessionid);
                        if (existitem == null)
                        {
                            items.Add(item);
                        }
                        else
                        {
                            // Replacing by index keeps the replaced session at the same position
                            // in the cached list.
                            items[items.IndexOf(existitem)] = item;
                        }
                    }
                }

                //缓存访客的历史会话id
                TempCacheManager.Set(cachekey, items, expiry);

                // Set has run on both paths, so the merged or new list is written back with the
                // given expiry, in minutes per the parameter doc, 30 by default.
                return true;
        }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.CacheHistorySessions错误!错误:" + ex.ToString());
                return false;
        }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取访客的历史会话
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <returns></returns>
        public static List<Models.ChatSessionItem> GetHistorySessions(string visitorid)
        {
            List<ChatSessionItem> sessions = null;
            try
            {
                _LockSlim.EnterReadLock();

                // Uses the same key template as CacheHistorySessions, so it reads the list that
                // method stored.
                string cachekey = string.Format(GlobalData.CACHEKEY_HISTORYSESSION_LIST, visitorid);
                List<ChatSessionItem> items = TempCacheManager.Get<List<ChatSessionItem>>(cachekey);

                if (items != null)
            {
                    // Still filters by visitorid even though the key is per visitor, so entries
                    // carrying another visitorid are dropped. Null means nothing was cached; an
                    // empty list means nothing matched.
                    sessions = items.Where(m => m.visitorid == visitorid).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.GetHistorySessions错误!错误:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return sessions;
        }

        /// <summary>
        /// 获取访客的历史会话
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <returns></returns>
        public static List<string> GetHistorySessionIds(string visitorid)
        {
            List<string> sessionids = null;
            try
            {
                _LockSlim.EnterReadLock();

                string cachekey = string.Format(GlobalData.CACHEKEY_HISTORYSESSION_LIST, visitorid);
                List<ChatSessionItem> items = TempCacheManager.Get<List<ChatSessionItem>>(cachekey);

                if(items != null)
            {
                    // Returns only the ids, newest first. Sessions created at 09:00 and 10:00 give
                    // the 10:00 session's id first.
                    sessionids = items.Where(m => m.visitorid == visitorid).OrderByDescending(m=>m.createtime).Select(m => m.sessionid).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.GetHistorySessionIds错误!错误:" + ex.ToString());
                }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return sessionids;
        }

        /// <summary>
        /// 缓存访客历史会话
        /// </summary>
        /// <param name="session"></param>
        /// <param name="expiry"></param>
        /// <returns></returns>
        public static bool CacheHistorySession(ChatSessionItem session, int expiry = 30)
        {
            // A null session returns false without touching the cache.
            if (session == null) return false;

            try
            {
                _LockSlim.EnterWriteLock();

                // The key combines visitorid and sessionid, separate from the per-visitor list
                // key, so single entries and the list are stored independently;
                // CacheHistorySessions never writes these.
                string key = string.Format(GlobalData.CACHEKEY_HISTORYSESSION, session.visitorid,session.sessionid);
                TempCacheManager.Set(key, session, expiry);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.CacheHistorySessions错误!错误:" + ex.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取访客的历史会话
        /// </summary>
        /// <param name="visitorid">访客id</param>
        /// <param name="sessionid">历史会话</param>
        /// <returns></returns>
        public static ChatSessionItem GetHistorySession(string visitorid, string sessionid)
        {
            try
            {
                _LockSlim.EnterReadLock();

                string key = string.Format(GlobalData.CACHEKEY_HISTORYSESSION, visitorid, sessionid);
                // Returns whatever TempCacheManager.Get yields for the key. This method itself
                // yields null only when that call throws.
                return TempCacheManager.Get<ChatSessionItem>(key);
            }
            catch (Exception ex)
            {
                LogHelper.Log("SessionCacheManager.GetHistorySession错误!错误:" + ex.ToString());
                return null;
            }
            finally
            {
                _LockSlim.ExitReadLock();
    }
        }
    }
}
