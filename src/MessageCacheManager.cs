/*
 * Keeps an in-memory list of MessageItem entries and, through TempCacheManager, per-visitor lists
 * of chat and track history, all guarded by one static ReaderWriterLockSlim. Writers take the
 * write lock and readers take the read lock, so any number of lookups can run together but never
 * alongside a change. Message ids are kept unique in the list because AddMessageItem is its only
 * adder and it replaces by msgid. History lists are stored under "ChatMessages_" or
 * "TrackMessages_" plus the visitor id and merged by msgid on each write. Every method logs
 * exceptions through LogHelper instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models;
using LandaTix.Code.Cache;
using System.Threading;

namespace LandaTix.Code
{
    /// <summary>
    /// 消息缓存管理类
    /// 解决临时缓存机制（频繁调用、超时）
    /// </summary>
    public class MessageCacheManager
    {
        //启用读写锁
        private static ReaderWriterLockSlim _LockSlim = new ReaderWriterLockSlim();

        /// <summary>
        /// 消息列表
        /// </summary>
        private static List<MessageItem> Messages = new List<MessageItem>();

        /// <summary>
        /// 清除
        /// </summary>
        public static void Clear()
        {
            // The whole list is emptied under the write lock, so a concurrent reader sees either
            // the full list or an empty one, never part of it.
            try
            {
                _LockSlim.EnterWriteLock();
                if (Messages != null)
                {
                    Messages.Clear();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:Clear:" + ex.ToString());
            }
            finally
            {
                // Releasing in finally frees the lock on the normal path and after a logged
                // exception alike.
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 添加消息
        /// </summary>
        /// <param name="item"></param>
        public static bool AddMessageItem(MessageItem item)
        {
            // Returns false for a null item or when an exception was logged; true once the item
            // has been inserted or has replaced the entry with the same msgid.
            bool result = false;
            if (item == null)
            {
                return result;
            }
            try
            {
                _LockSlim.EnterWriteLock();
                //如果消息发送者是我，则清除失败状态的消息
                if (!string.IsNullOrEmpty(item.clientmsgid) && string.Compare(item.sender, Config.OperatorID.ToString()) == 0)
                {
                    // Runs only for items that carry a clientmsgid and whose sender equals the
                    // operator id as a string. ToList takes a snapshot first, because removing
                    // from Messages while the lazy Where is still enumerating it would throw.
                    // Example: cache holds two operator entries with clientmsgid "c1" and states 1
                    // and 2; an incoming operator item with "c1" removes both and gets state 5.
                    var sendingItems = Messages.Where(s => s.clientmsgid == item.clientmsgid && s.state > 0 && string.Compare(s.sender, Config.OperatorID.ToString()) == 0).ToList();
                    if (sendingItems.Count > 0)
                    {
                        // State 5 is set on the incoming item only when at least one earlier entry
                        // was removed; otherwise its own state is kept.
                        item.state = 5;//标记为+成功
                        for (int i = 0; i < sendingItems.Count; i++)
                        {
                            Messages.Remove(sendingItems[i]);
                        }
                    }
                }

                //先查找是否存在此消息，存在则更新，否则添加
                var _item = Messages.Find(s => s.msgid == item.msgid);
                // Upsert by msgid: a new id is appended, a known id is overwritten at its existing
                // index, so list order follows first arrival. An entry just removed above is no
                // longer found here, so an item sharing its msgid is appended at the end.
                if (_item == null)
                {
                    Messages.Add(item);
                }
                else
                {
                    Messages[Messages.IndexOf(_item)] = item;
                }
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:AddMessage:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public static MessageItem GetMessageItem(string msgid)
        {
            MessageItem item = null;
            try
            {
                // The read lock allows parallel lookups; the result is the single entry with that
                // msgid, or null when none exists or an exception was logged.
                _LockSlim.EnterReadLock();
                item = Messages.Find(s => s.msgid == msgid);
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:GetMessageItem:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return item;
        }

        /// <summary>
        /// 更新消息
        /// </summary>
        /// <param name="msgid"></param>
        /// <param name="dicUpdate"></param>
        /// <returns></returns>
        public static bool UpdateMessageItem(string msgid, Dictionary<string, object> dicUpdate)
        {
            bool result = false;
            try
            {
                // A write lock is needed here, not a read lock, because the cached entry's fields
                // are changed through CheckData.ModifyModel.
                _LockSlim.EnterWriteLock();
                var item = Messages.Find(s => s.msgid == msgid);
                if (item != null)
                {
                    //通过比较获取需要修改的值
                    CheckData.ModifyModel<MessageItem>(item, dicUpdate);
                    // True means the entry was found and ModifyModel returned without throwing; an
                    // unknown msgid leaves the result false.
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:UpdateMessage:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public static bool RemoveMessageItem(string msgid)
        {
            bool result = false;
            try
            {
                // At most one entry can match, since AddMessageItem keeps msgid unique, so
                // removing the first match removes the message entirely.
                _LockSlim.EnterWriteLock();
                var item = Messages.Find(s => s.msgid == msgid);
                if (item != null)
                {
                    Messages.Remove(item);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:RemoveMessage:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// 获取消息列表
        /// </summary>
        /// <param name="func"></param>
        /// <param name="descending"></param>
        /// <returns></returns>
        public static List<MessageItem> GetMessageList(Func<MessageItem, bool> func = null, bool descending = false)
        {
            List<MessageItem> items = null;
            // Here the lock is taken before the try block, unlike the methods above.
            _LockSlim.EnterReadLock();
            try
            {
                var messages = Messages;
                // A null filter is replaced by one that accepts every item, so the default call
                // returns the whole list.
                items = messages.Where(func ?? ((item) => true)).ToList();
                //正序
                if (!descending)
                {
                    // Returning from inside try still runs finally, so the read lock is released.
                    // The caller gets a new list that it can reorder or trim without changing the
                    // cache.
                    return items.OrderBy(s => s.timestamp).ToList();
                }
                //倒序
                return items.OrderByDescending(s => s.timestamp).ToList();
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:GetMessageList:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            // Reached only after a logged exception, so callers must handle null as well as an
            // empty list.
            return null;
        }

        /// <summary>
        /// 获取显示消息列表
        /// </summary>
        /// <param name="func"></param>
        /// <param name="maxseqid"></param>
        /// <param name="descending"></param>
        /// <returns></returns>
        public static List<MessageItem> GetDisplayMessages(Func<MessageItem, bool> func, ref long maxseqid, bool descending = false)
        {
            // Starts as an empty list, so an empty cache or a logged exception yields an empty
            // list rather than null; a null func makes Where throw and ends up here too.
            List<MessageItem> items = new List<MessageItem>();
            _LockSlim.EnterReadLock();
            try
            {
                if (Messages.Count == 0)
                {
                    return items;
                }
                //获取特定会话的消息记录
                //正序
                if (!descending)
                {
                    items = Messages.Where(func).OrderBy(s => s.seqid).ToList();
                    if (items.Count > 0)
                    {
                        // Both branches report the largest seqid among the matches. Example:
                        // matching seqids 3, 7, 5 sort ascending to [3, 5, 7] and the last is 7;
                        // descending gives [7, 5, 3] and the first is 7. With no matches maxseqid
                        // keeps the caller's value.
                        maxseqid = items[items.Count - 1].seqid;
                    }
                }
                else
                {
                    //倒序
                    items = Messages.Where(func).OrderByDescending(s => s.seqid).ToList();
                    if (items.Count > 0)
                    {
                        maxseqid = items[0].seqid;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("消息缓存类:GetDisplayMessages:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return items;   
        }

        /// <summary>
        /// 清空会话聊天记录
        /// </summary>
        /// <param name="sessionid"></param>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        public static bool ClearMessages(string sessionid, string visitorid)
        {
            // Returns true both when entries were removed and when none matched; false only after
            // a logged exception.
            _LockSlim.EnterWriteLock();
            try
            {

                if (Messages.Count == 0)
                {
                    return true; ;
                }

                // Both visitorid and sessionid must match. ToList snapshots the matches before
                // removal for the same reason as in AddMessageItem.
                var items = Messages.Where(s => s.visitorid == visitorid && s.sessionid == sessionid).ToList();
                if (items.Count == 0) return true;
                for (var i = 0; i < items.Count; i++)
                {
                    Messages.Remove(items[i]);
                }
                return true;
            }

            catch (Exception ex)
            {
                LogHelper.Log("ClearMessages:" + ex.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 更新会话消息记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="msgid"></param>
        /// <param name="dicUpdate"></param>
        public static bool UpdateHistoryMessageItem(string visitorid, string msgid, Dictionary<string, object> dicUpdate, int expiry = 30)
        {
            // Uses the same "ChatMessages_" key as CacheHistoryChatMessages and
            // GetHistoryChatMessages, so updates land in the list those methods fill and read.
            // Returns false when the msgid is not in the cached list.
            bool result = false;
            try
            {
                _LockSlim.EnterWriteLock();
                //先从缓存里获取会话的历史消息
                string key = string.Format("ChatMessages_{0}", visitorid);
                List<ChatMessageItem> HistoryMessages = TempCacheManager.Get<List<ChatMessageItem>>(key);
                if (HistoryMessages != null)
                {
                    var item = HistoryMessages.Find(s => s.msgid == msgid);
                    if (item == null)
                    {
                        return result;
                    }
                    CheckData.ModifyModel<ChatMessageItem>(item, dicUpdate);
                }
                //缓存消息
                TempCacheManager.Set(key, HistoryMessages, expiry);
                // True once the list has been written back with the given expiry.
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateConversationMessage：" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 会话消息记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="messages"></param>
        public static bool CacheHistoryChatMessages(string visitorid, List<ChatMessageItem> messages, int expiry = 30)
        {
            // Null or empty input returns false without reading or writing the cache.
            if (messages == null || messages.Count == 0) return false;
            try
            {
                _LockSlim.EnterWriteLock();
                //先从缓存里获取会话的历史消息
                string key = string.Format("ChatMessages_{0}", visitorid);
                List<ChatMessageItem> HistoryMessages = TempCacheManager.Get<List<ChatMessageItem>>(key);

                if (HistoryMessages == null)
                {
                    // With nothing cached yet, the caller's list is handed to Set as the value
                    // without any merging.
                    HistoryMessages = messages;
                }
                else
                {
                    //添加
                    foreach (var item in messages)
                    {
                        //先查找是否存在此消息，存在则更新，否则添加
                        var _item = HistoryMessages.Find(s => s.msgid == item.msgid);
                        // Merge by msgid: unknown ids are appended, known ones replaced at their
                        // index. Example: cached [a, b] plus incoming [b', c] gives [a, b', c].
                        // Duplicates within the incoming list collapse, since later items find and
                        // replace earlier ones.
                        if (_item == null)
                        {
                            HistoryMessages.Add(item);
                            continue;
                        }
                        HistoryMessages[HistoryMessages.IndexOf(_item)] = item;
                    }
                }

                //缓存消息
                TempCacheManager.Set(key, HistoryMessages, expiry);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("CacheHistoryChatMessages:" + ex.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 会话行为记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="messages"></param>
        public static bool CacheHistoryTrackMessages(string visitorid, List<TrackMessageItem> messages, int expiry = 30)
        {
            // Same merge as CacheHistoryChatMessages, but under the "TrackMessages_" key, so chat
            // and track history of one visitor are stored separately.
            if (messages == null || messages.Count == 0) return false;
            try
            {
                _LockSlim.EnterWriteLock();
                //先从缓存里获取会话的历史消息
                string key = string.Format("TrackMessages_{0}", visitorid);
                List<TrackMessageItem> HistoryMessages = TempCacheManager.Get<List<TrackMessageItem>>(key);

                if (HistoryMessages == null)
                {
                    HistoryMessages = messages;
                }
                else
                {
                    //添加
                    foreach (var item in messages)
                    {
                        //先查找是否存在此消息，存在则更新，否则添加
                        var _item = HistoryMessages.Find(s => s.msgid == item.msgid);
                        if (_item == null)
                        {
                            HistoryMessages.Add(item);
                            continue;
                        }
                        HistoryMessages[HistoryMessages.IndexOf(_item)] = item;
                    }
                }

                //缓存消息
                TempCacheManager.Set(key, HistoryMessages, expiry);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("CacheHistoryTrackMessages:" + ex.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取会话消息记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="sessionid"></param>
        /// <returns></returns>
        public static List<ChatMessageItem> GetHistoryChatMessages(string visitorid, string sessionid)
        {
            List<ChatMessageItem> messages = null;
            try
            {
                // The key already selects the visitor; the filter also narrows to one session. The
                // result is null when nothing is cached or an exception was logged, and an empty
                // list when a list is cached but holds no message of that session.
                _LockSlim.EnterReadLock();
                //查询缓存
                string key = string.Format("ChatMessages_{0}", visitorid);
                List<ChatMessageItem> _HistoryChatMessages = TempCacheManager.Get<List<ChatMessageItem>>(key);
                if (_HistoryChatMessages != null)
                {
                    messages = _HistoryChatMessages.Where(s => s.visitorid == visitorid && s.sessionid == sessionid).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryChatMessages:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }

            return messages;
        }

        /// <summary>
        /// 获取会话行为记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="sessionid"></param>
        /// <returns></returns>
        public static List<TrackMessageItem> GetHistoryTrackMessages(string visitorid, string sessionid)
        {
            List<TrackMessageItem> messages = null;
            try
            {
                // Read counterpart of CacheHistoryTrackMessages with the same null and empty
                // outcomes as GetHistoryChatMessages.
                _LockSlim.EnterReadLock();
                //查询缓存
                string key = string.Format("TrackMessages_{0}", visitorid);
                List<TrackMessageItem> _HistoryTrackMessages = TempCacheManager.Get<List<TrackMessageItem>>(key);
                if (_HistoryTrackMessages != null)
                {
                    messages = _HistoryTrackMessages.Where(s => s.visitorid == visitorid && s.sessionid == sessionid).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetHistoryTrackMessages:" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return messages;
        }
    }
}
