/*
 * A process-wide in-memory key/value cache with a per-entry expiry time, guarded by one
 * reader-writer lock. Set stores a value that expires a given number of minutes from now, and Get
 * reads it under the read lock and converts it to the requested type. Remove and Clear take the
 * write lock. A timer sweeps out expired entries every ten seconds, and errors are logged rather
 * than thrown.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LandaTix.Code.Cache
{
    public class TempCacheManager
    {
        /// <summary>
        /// Static field initializers run before this body, so the lock and dictionary already exist
        /// when the first tick fires.
        /// </summary>
        static TempCacheManager()
        {
            _TaskTimer = new Timer(TimerProc);
            // A due time of 0 runs the first sweep at once, then every 10,000 ms.
            _TaskTimer.Change(0, 10 * 1000);//10s
        }
        private static ReaderWriterLockSlim _LockSlim = new ReaderWriterLockSlim();

        private static Dictionary<string, TempCacheModel> Caches = new Dictionary<string, TempCacheModel>();

        private static Timer _TaskTimer = null;

        private static void TimerProc(object state)
        {
            Task.Factory.StartNew(() =>
            {
                _LockSlim.EnterWriteLock();
                try
                {
                    if (Caches.Count == 0) return;
                    // Expiry is compared in local time: an entry set at 12:00 with the default
                    // expiry is removed by the first sweep after 12:10.
                    var removeList = Caches.Values.ToList().Where(a => a.expiretime < DateTime.Now).ToList();
                    if (removeList == null || removeList.Count == 0)
                    {
                        // Returning inside try still runs finally, so the write lock is always
                        // released.
                        return;
                    }
                    foreach (var item in removeList)
                    {
                        Caches.Remove(item.key);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("TempCacheManager/TimerProc异常" + ex.ToString());
                }
                finally
                {
                    _LockSlim.ExitWriteLock();
                }
            });
        }
        /// <summary>
        /// 清空
        /// </summary>
        public static void Clear()
        {
            _LockSlim.EnterWriteLock();
            try
            {
                Caches.Clear();
            }
            catch (Exception ex)
            {
                LogHelper.Log("TempCacheManager/Clear异常" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }
        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static object Get(object key)
        {
            object data = null;
            _LockSlim.EnterReadLock();
            try
            {
                // Get does not check expiretime, so an expired entry stays readable until the next
                // sweep removes it.
                if (Caches.ContainsKey(key.ToString())) data = Caches[key.ToString()].data;
            }
            catch (Exception ex)
            {
                LogHelper.Log("TempCacheManager/Get异常" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitReadLock();
            }
            return data;
        }
        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T Get<T>(string key)
        {
            object data = Get(key);
            try
            {
                // A missing key and a stored null both yield default(T).
                if (data == null) { return default(T); }
                // A value already of type T passes through, and other values must be IConvertible:
                // a stored int 5 read with Get<string> gives "5". A failed conversion is logged
                // and gives default(T).
                return (T)Convert.ChangeType(data, typeof(T));
            }
            catch (Exception ex)
            {
                LogHelper.Log("TempCacheManager/Get异常" + ex.ToString());
                return default(T);
            }
        }
        /// <summary>
        /// 移除值
        /// </summary>
        /// <param name="key"></param>
        public static bool Remove(string key)
        {
            bool result = true;
            _LockSlim.EnterWriteLock();
            try
            {
                // An absent key leaves result true, so Remove reports success when there was
                // nothing to delete.
                if (Caches.ContainsKey(key)) result = Caches.Remove(key);
            }
            catch (Exception ex)
            {
                LogHelper.Log("TempCacheManager/Remove异常" + ex.ToString());
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static bool Set(string key, object value, int expiry = 10)
        {
            _LockSlim.EnterWriteLock();
            try
            {
                // The indexer overwrites an existing key and restarts its expiry. A zero or
                // negative expiry makes the entry removable at the next sweep.
                Caches[key] = new TempCacheModel { key = key, data = value, expiretime = DateTime.Now.AddMinutes(expiry) };
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("TempCacheManager/Set异常" + ex.ToString());
                return false;
            }
            finally
            {
                _LockSlim.ExitWriteLock();
            }
        }
    }
}
