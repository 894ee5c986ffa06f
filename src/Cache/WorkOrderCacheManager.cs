/*
 * Keeps a per-visitor list of work order items in TempCacheManager, under a key formatted from
 * Keys.WorkOrder_Visitor_History and the visitor id. Each method runs its Get and Set under one
 * static reader-writer lock shared across all visitors. Writers merge or remove items by id and
 * then store the whole list again, while the reader returns whatever list is stored. Exceptions
 * are logged and turned into false or null instead of being rethrown.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Helper;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;

namespace LandaTix.Code.Cache
{
    public class WorkOrderCacheManager
    {
        /// <summary>
        /// The write lock makes each Get-modify-Set sequence in these methods run alone, so two
        /// merges on the same key cannot overwrite each other's additions. Readers under the read
        /// lock can overlap.
        /// </summary>
        private static ReaderWriterLockSlim _LockSlim = new ReaderWriterLockSlim();
        /// <summary>
        /// 缓存历史工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CacheHistoryWorkOrders(string visitorid, List<WorkOrderItem> items, int expiry = 30)
        {
            // Null or empty input returns false without taking the lock or touching the cache.
            if (items == null || items.Count == 0)
                return false;

            try
            {
                _LockSlim.EnterWriteLock();
                var ckey = string.Format(Keys.WorkOrder_Visitor_History, visitorid);
                var list = TempCacheManager.Get<List<WorkOrderItem>>(ckey);
                // With no cached list, the incoming list itself becomes the stored value.
                if (list == null)
                    list = items;
                else
                {
                    // Merge by id: cached ids [1,2] plus items [2,3] gives [1, the new 2, 3].
                    // Replaced items keep their position and new ids are appended at the end.
                    foreach(var item in items)
                    {
                        var exitem = list.Find(a => a.id == item.id);
                        if (exitem == null)
                            list.Add(item);
                        else
                            list[list.IndexOf(exitem)] = item;
                    }
                }
                // Set runs on both branches, so the given expiry is renewed on every successful
                // call.
                TempCacheManager.Set(ckey, list, expiry);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("缓存历史工单出现异常，异常信息：" + ex);
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取历史工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<WorkOrderItem> GetHistoryWorkOrders(string visitorid)
        {
            // Stays null when nothing is cached or an exception occurs, so callers must handle
            // null.
            List<WorkOrderItem> items = null;
            try
            {
                _LockSlim.EnterReadLock();
                var ckey = string.Format(Keys.WorkOrder_Visitor_History, visitorid);
                var list = TempCacheManager.Get<List<WorkOrderItem>>(ckey);
                if (list != null)
                {
                    items = list;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取历史工单缓存时出现异常,异常信息：" + ex);
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return items;

        }

        /// <summary>
        /// 删除缓存中的工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RemoveHistoryWorkOrders(string visitorid, int workorderid)
        {
            bool res;
            try
            {
                _LockSlim.EnterWriteLock();
                var ckey = string.Format(Keys.WorkOrder_Visitor_History, visitorid);
                var list = TempCacheManager.Get<List<WorkOrderItem>>(ckey);
                if (list != null)
                {
                    // Removes every entry with that id, and the list is stored again even when
                    // nothing matched.
                    list.RemoveAll(s => s.id == workorderid);
                    // The expiry is reset to 30 here, whatever expiry was used when the list was
                    // cached.
                    TempCacheManager.Set(ckey, list, 30);
                }
                // Also true when no list was cached, so true does not mean that an item was
                // removed.
                res = true;
            }
            catch (Exception ex)
            {

                LogHelper.Log("获取历史工单缓存时出现异常,异常信息：" + ex);
                res = false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return res;
        }
        /// <summary>
        /// 缓存历史中的工单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CacheHistoryWorkOrder(string visitorid, WorkOrderItem item, int expiry = 30)
        {
            if (item == null)
                return false;
            bool res;
            try
            {
                _LockSlim.EnterWriteLock();
                var ckey = string.Format(Keys.WorkOrder_Visitor_History, visitorid);
                var list = TempCacheManager.Get<List<WorkOrderItem>>(ckey);
                // Unlike the batch method, a new id goes to the front: cached [1,2] plus item 3
                // gives [3,1,2]. An existing id is replaced in place.
                if (list == null)
                    list = new List<WorkOrderItem>() { item };
                else
                {
                    var exitem = list.Find(a => a.id == item.id);
                    if (exitem == null)
                        list.Insert(0, item);
                    else
                        list[list.IndexOf(exitem)] = item;
                }
                TempCacheManager.Set(ckey, list, expiry);
                res = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("缓存历史工单出现异常，异常信息：" + ex);
                res = false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return res;
        }
    }
}
