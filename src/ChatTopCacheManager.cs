/*
 * Keeps an in-process copy of chat pin records, keyed by visitorid, in one static list guarded by
 * a reader/writer lock. The list is null until first needed: the first lookup or cache write fills
 * it from ChatTopData, and Clear sets it back to null so the next access reloads it. The
 * SetChatTop and CancelChatTop methods change the store first and only then mirror the change into
 * the cache through SetCacheModel or RemoveCacheModel, so a failed store call leaves the cache as
 * it was. Errors are logged through LogHelper and reported as false or null rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Models;

namespace LandaTix.Code
{
    /// <summary>
    /// 会话置顶缓存管理类
    /// </summary>
    public class ChatTopCacheManager
    {
        /// <summary>
        /// Null marks the cache as not yet loaded; the lock is created once and shared by every
        /// method of the type.
        /// </summary>
        static ChatTopCacheManager()
        {
            ChatTops = null;
            _LockSlim = new System.Threading.ReaderWriterLockSlim();
        }

        /// <summary>
        /// 缓存锁
        /// </summary>
        private static ReaderWriterLockSlim _LockSlim;
        /// <summary>
        /// Null means not loaded, while an empty list means loaded with no pins, which stops
        /// further loads until Clear runs.
        /// </summary>
        private static List<ChatTopItem> ChatTops;
        /// <summary>
        /// 清理数据状态等缓存
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Clear()
        {
            try
            {
                _LockSlim.EnterWriteLock();

                // After Clear the cache is marked not loaded again, so the next read or write
                // reloads the pins from the store.
                if (ChatTops != null)
                {
                    ChatTops = null;
                }
            }
            catch (Exception objException)
            {
                LogHelper.Log("Clear 数据置顶缓存管理类异常:" + objException.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock itself, so callers must already hold the write lock, as SetCacheModel and
        /// GetCacheModel do; entering the lock again here would throw, because a
        /// ReaderWriterLockSlim built with the default constructor does not allow recursion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitSettingCache()
        {
            if (ChatTops != null)
            {
                return;
            }
            List<ChatTopItem> olist = new ChatTopData().GetChatTopList(500);

            // A null result from the store still yields an empty list, so the cache counts as
            // loaded and the store is not queried again.
            ChatTops = new List<ChatTopItem>();
            if (olist != null)
            {
                ChatTops.AddRange(olist);
            }
        }

        /// <summary>
        /// Inserts or replaces the entry with the same visitorid, loading the cache first if it is
        /// not loaded; a null item returns false before any lock is taken.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetCacheModel(ChatTopItem item)
        {
            bool returnValue = true;
            if (item == null)
            {
                return false;
            }

            _LockSlim.EnterWriteLock();
            try
            {
                if (ChatTops == null)
                {
                    InitSettingCache();
                }

                var updateitem = ChatTops.Find(
                    delegate (ChatTopItem uinfo)
                    {
                        return uinfo.visitorid == item.visitorid;
                    }
                    );
                if (updateitem == null)
                {
                    ChatTops.Add(item);
                }
                else
                {
                    // Overwrites at the first match's position, so the list keeps its order and
                    // this method never adds a second entry for a visitorid that is already
                    // present.
                    int index = ChatTops.IndexOf(updateitem);
                    ChatTops[index] = item;
                }

                returnValue = true;
            }
            catch (Exception objException)
            {
                LogHelper.Log("SetCacheModel 数据置顶缓存管理类异常:" + objException.ToString());
                returnValue = false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return returnValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RemoveCacheModel(string visitorid)
        {
            _LockSlim.EnterWriteLock();
            try
            {
                // When the cache is not loaded there is nothing to drop, and the next load reads
                // the store anyway, so this counts as success.
                if (ChatTops == null || ChatTops.Count == 0)
                {
                    return true;
                }

                // Drops every entry with this visitorid, not only the first one.
                ChatTops.RemoveAll(delegate (ChatTopItem uinfo)
                {
                    return uinfo.visitorid == visitorid;
                });

                return true;
            }
            catch (Exception objException)
            {
                LogHelper.Log("RemoveCacheModel 数据置顶缓存管理类异常:" + objException.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ChatTopItem GetCacheModel(string visitorid)
        {
            ChatTopItem returnValue = null;

            // The upgradeable read lock lets this thread move up to the write lock below to fill
            // an unloaded cache without releasing its hold first.
            _LockSlim.EnterUpgradeableReadLock();

            try
            {
                if (ChatTops == null)
                {
                    _LockSlim.EnterWriteLock();
                    try
                    {
                        if (ChatTops == null)
                        {
                            InitSettingCache();
                        }
                    }
                    catch (Exception objException)
                    {
                        LogHelper.Log("GetCacheModel 缓存管理类异常:" + objException.ToString());
                    }
                    finally
                    {
                        _LockSlim.ExitWriteLock();
                    }

                    // If loading threw, the list is still null and the lookup ends with null.
                    if (ChatTops == null)
                    {
                        return returnValue;
                    }
                }

                if (ChatTops.Count == 0)
                {
                    return returnValue;
                }

                // Returns the cached object itself, so a caller changing its fields changes the
                // cached entry too.
                returnValue = ChatTops.Find(
                    delegate (ChatTopItem uinfo)
                    {
                        return uinfo.visitorid == visitorid;
                    }
                    );
            }
            catch (Exception objException)
            {
                LogHelper.Log("GetCacheModel 缓存管理类异常:" + objException.ToString());
            }
            finally
            {
                _LockSlim.ExitUpgradeableReadLock();
            }
            return returnValue;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetChatTop(ChatTopItem item)
        {
            bool returnValue = false;

            try
            {
                // The cache is only touched after the store reports success; a store failure or
                // exception returns false and leaves the cache unchanged.
                bool isSucess = new ChatTopData().SetChatTopItem(item);
                if (isSucess)
                {
                    returnValue = SetCacheModel(item);
                }
            }
            catch (Exception objException)
            {
                LogHelper.Log("SetChatTop 缓存机器人 异常:" + objException.ToString());
            }
            return returnValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool SetChatTop(string visitorid, long istop,int operatorid=0)
        {
            bool returnValue = false;

            try
            {
                // Only these three fields are set; any other field of the item keeps its default
                // value, both in the store call and in the cache.
                ChatTopItem item = new ChatTopItem();
                item.visitorid = visitorid;
                item.istop = istop;
                item.operatorid = operatorid;

                bool isSucess = new ChatTopData().SetChatTopItem(item);
                if (isSucess)
                {
                    returnValue = SetCacheModel(item);
                }
            }
            catch (Exception objException)
            {
                LogHelper.Log("SetChatTop 缓存机器人 异常:" + objException.ToString());
            }
            return returnValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CancelChatTop(string visitorid)
        {
            bool returnValue = false;

            try
            {
                // Same order as SetChatTop: the cache entry is removed only after the store
                // removal succeeds, otherwise the method returns false.
                bool isSucess = new ChatTopData().RemoveChatTopItem(visitorid);
                if (isSucess)
                {
                    returnValue = RemoveCacheModel(visitorid);
                }
            }
            catch (Exception objException)
            {
                LogHelper.Log("CancelChatTop 异常:" + objException.ToString());
            }
            return returnValue;
        }
    }
}
