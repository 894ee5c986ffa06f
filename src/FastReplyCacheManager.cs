/*
 * Keeps an in-process cache of quick-reply items and quick-reply groups in two static lists that
 * every method of the class shares, all guarded by one lock. The add, remove, clear and update
 * methods take the write lock. The getters take the read lock and return either a new list or the
 * object they find. An exception inside a locked section is logged through LogHelper and reported
 * as false or null instead of being thrown. The static constructor builds the lock and both lists
 * before any method runs, so no call order is required.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LandaTix.Code
{
    public class FastReplyCacheManager
    {
        /// <summary>
        /// One lock guards both Replys and ReplyGroups, so a write to either list blocks readers of
        /// both. It is created with the default no-recursion policy, so a predicate or filter that
        /// runs under it must not call back into this class.
        /// </summary>
        private static ReaderWriterLockSlim _LockSlim = null;
        /// <summary>
        /// Entries are matched by their id field. The single-item add methods keep ids unique, but
        /// the bulk add methods do not check them.
        /// </summary>
        static List<FastreplyItem> Replys;
        static List<FastreplyGroupItem> ReplyGroups;

        /// <summary>
        /// Runs once before the class is first used, so every method can rely on the lock and both
        /// lists existing.
        /// </summary>
        static FastReplyCacheManager()
        {
            _LockSlim = new ReaderWriterLockSlim();
            Replys = new List<FastreplyItem>();
            ReplyGroups = new List<FastreplyGroupItem>();

        }
        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void Clear()
        {
            try
            {
                // Both lists are emptied under a single write lock, so no reader can see one list
                // cleared and the other not yet cleared.
                _LockSlim.EnterWriteLock();

                if (Replys != null) Replys.Clear();
                if (ReplyGroups != null) ReplyGroups.Clear();


            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.Clear()异常：" + e.ToString());

            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }
        /// <summary>
        /// 插入或更新快捷回复项[更新依据ID]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddFastreplyItem(FastreplyItem item)
        {
            bool b = false;
            // A null item returns false before the lock is taken.
            if (item == null)
                return b;
            try
            {
                _LockSlim.EnterWriteLock();

                // Upsert by id: with cached ids 1, 2, 3, an item with id 2 gives index 1 and
                // replaces that entry in its place. An item with id 5 gives -1 and is appended at
                // the end. If a bulk add has left duplicates, only the first match is replaced.
                int index = Replys.FindIndex((_find) => { return _find.id == item.id; });
                if (index < 0)
                    Replys.Add(item);
                else
                    Replys[index] = item;

                // True means the list was changed; on an exception the flag stays false and the
                // error is logged.
                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.AddFastreplyItem()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return b;
        }
        /// <summary>
        /// 插入或更新快捷回复组项[更新依据ID]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddFastreplyGroupItem(FastreplyGroupItem item)
        {
            bool b = false;
            if (item == null)
                return b;
            try
            {
                _LockSlim.EnterWriteLock();

                // Same upsert by id as AddFastreplyItem, applied to the group list.
                int index = ReplyGroups.FindIndex((_find) => { return _find.id == item.id; });
                if (index < 0)
                    ReplyGroups.Add(item);
                else
                    ReplyGroups[index] = item;

                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.AddFastreplyGroupItem()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return b;
        }
        /// <summary>
        /// 批量添加快捷回复项
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddFastreplys(List<FastreplyItem> list, bool clearall = true)
        {
            bool b = false;
            // A null or empty input returns false without locking, so an empty list can never wipe
            // the cache through clearall.
            if (list == null || list.Count == 0)
                return b;
            try
            {
                // With clearall true (the default), the old contents are dropped and replaced in
                // one write section. With false, the new items are appended as they are, so an id
                // that is already cached ends up in the list twice.
                _LockSlim.EnterWriteLock();

                //判断是否要清除重新加载
                if (clearall)
                    Replys.Clear();

                //插入缓存
                Replys.AddRange(list);

                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.AddFastreplys()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
        /// <summary>
        /// 批量添加快捷回复组项
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddFastreplyGroups(List<FastreplyGroupItem> list, bool clearall = true)
        {
            bool b = false;
            // Same rules as AddFastreplys: a null or empty list returns false and leaves the
            // groups untouched.
            if (list == null || list.Count == 0)
                return b;
            try
            {
                _LockSlim.EnterWriteLock();

                //判断是否要清除重新加载
                if (clearall)
                    ReplyGroups.Clear();

                //插入缓存
                ReplyGroups.AddRange(list);

                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.AddFastreplyGroups()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
        public static bool RemoveFastreplyAll(Predicate<FastreplyItem> match)
        {
            bool b = false;
            try
            {
                _LockSlim.EnterWriteLock();

                // Removes every item the predicate matches and returns true even when nothing
                // matched. A null predicate makes RemoveAll throw ArgumentNullException, which is
                // logged and turns into false.
                Replys.RemoveAll(match);
                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.RemoveFastreplyAll()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
        /// <summary>
        /// Group counterpart of RemoveFastreplyAll, with the same return rules.
        /// </summary>
        public static bool RemoveFastreplyGroupAll(Predicate<FastreplyGroupItem> match)
        {
            bool b = false;
            try
            {
                _LockSlim.EnterWriteLock();

                ReplyGroups.RemoveAll(match);
                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.RemoveFastreplyGroupAll()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
        /// <summary>
        /// A null filter is replaced by one that accepts every item, so calling with no argument
        /// returns the whole cache.
        /// </summary>
        public static List<FastreplyItem> GetFastreplyList(Func<FastreplyItem, bool> func = null)
        {
            List<FastreplyItem> reply = null;
            _LockSlim.EnterReadLock();
            try
            {
                // ToList builds the new list while the read lock is held, so later cache writes do
                // not change it. The items in it are still the cached objects themselves. The
                // result is null if the filter throws.
                reply = Replys.Where(func ?? new Func<FastreplyItem, bool>((_) => true)).ToList();
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.GetFastreplyList()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return reply;
        }
        public static FastreplyItem GetFastreplyItem(int id)
        {
            FastreplyItem reply = null;
            _LockSlim.EnterReadLock();
            try
            {
                // Find returns the first item with this id, or null when none exists. What comes
                // back is the cached instance, so later in-place updates show through it.
                reply = Replys.Find((_find) => { return _find.id == id; });
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.GetFastreplyItem()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return reply;
        }
        public static List<FastreplyGroupItem> GetFastreplyGroupList(Func<FastreplyGroupItem, bool> func = null)
        {
            List<FastreplyGroupItem> reply = null;
            _LockSlim.EnterReadLock();
            try
            {
                // Works as GetFastreplyList does, for groups: a null filter means all, and the
                // result is null after an exception.
                reply = ReplyGroups.Where(func ?? new Func<FastreplyGroupItem, bool>((_) => true)).ToList();
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.GetFastreplyGroupList()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return reply;
        }
        /// <summary>
        /// 更新快捷回复项[部分操作已自动同步数据库或接口]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool UpdateFastReplyItem(int id, Dictionary<string, Object> dicUpdate, bool createnew = false)
        {
            bool b = false;
            try
            {
                _LockSlim.EnterWriteLock();

                // A known item is edited in place, not replaced. References already handed out by
                // GetFastreplyItem or GetFastreplyList therefore see whatever
                // CheckData.ModifyModel changes.
                FastreplyItem item = Replys.Find((_find) => { return _find.id == id; });

                if (item == null)
                {
                    //直接添加新项
                    if (createnew)
                    {
                        // With createnew, an unknown id adds an object built only from dicUpdate.
                        // The id argument is not passed on, so the new entry's id is whatever
                        // dicUpdate supplies, and nothing here stops it from matching an existing
                        // id.
                        Replys.Add(CheckData.ConvertToModel<FastreplyItem>(dicUpdate));
                        // Returning inside try still runs finally, so the write lock is released
                        // on this path too.
                        return true;
                    }

                    // An unknown id without createnew returns false and leaves the cache
                    // unchanged.
                    return b;
                }

                CheckData.ModifyModel(item, dicUpdate);
                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.UpdateFastReplyItem()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
        /// <summary>
        /// 更新快捷回复组项[部分操作已自动同步数据库或接口]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool UpdateFastReplyGroupItem(int id, Dictionary<string, Object> dicUpdate, bool createnew = false)
        {
            bool b = false;
            try
            {
                _LockSlim.EnterWriteLock();

                // Group counterpart of UpdateFastReplyItem. A known id is changed in place; with
                // createnew, an unknown id gets an entry built from dicUpdate alone.
                FastreplyGroupItem item = ReplyGroups.Find((_find) => { return _find.id == id; });

                if (item == null)
                {
                    //直接添加新项
                    if (createnew)
                    {
                        ReplyGroups.Add(CheckData.ConvertToModel<FastreplyGroupItem>(dicUpdate));
                        return true;
                    }

                    return b;
                }

                CheckData.ModifyModel(item, dicUpdate);
                b = true;
            }
            catch (Exception e)
            {
                LogHelper.Log("FastReplyCacheManager.UpdateFastReplyGroupItem()异常：" + e.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return b;
        }
    }
}
