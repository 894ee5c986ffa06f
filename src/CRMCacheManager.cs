/*
 * Keeps one process-wide list of CustomerItem records matched by visitorid, and also manages one
 * TempCacheManager entry per visitor. A single static reader-writer lock guards both. Lookups take
 * the read lock, while add, replace, merge and list removal take the write lock. Each method
 * releases the lock in a finally block. The add, save and update paths search by visitorid first
 * and replace or merge a match rather than appending a second copy. Errors are logged and reported
 * as false or null instead of being thrown.
 */
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LandaTix.Code
{
	public class CRMCacheManager
	{
		/// <summary>
		/// The default constructor disallows recursion, so a predicate that calls back into this
		/// class while a lock is held throws LockRecursionException, which the calling method's
		/// catch logs.
		/// </summary>
		private static ReaderWriterLockSlim _LockSlim = new ReaderWriterLockSlim();

		/// <summary>
		/// Each find by visitorid is a linear scan of this list.
		/// </summary>
		private static List<CustomerItem> Customers = new List<CustomerItem>();

		public static void Clear()
		{
			try
			{
				_LockSlim.EnterWriteLock();
				bool flag = CRMCacheManager.Customers != null;
				if (flag)
				{
					CRMCacheManager.Customers.Clear();
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("清除OA内存数据异常：" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns the first match in list order. Returns null when nothing matches or when the
		/// predicate throws; the exception is logged.
		/// </summary>
		public static CustomerItem GetCustomerItem(Predicate<CustomerItem> match)
		{
			CustomerItem result = null;
			// The lock is entered before the try, so finally only exits a lock that was actually
			// taken.
			_LockSlim.EnterReadLock();
			try
			{
				result = CRMCacheManager.Customers.Find(match);
			}
			catch (Exception ex)
			{
				LogHelper.Log("CRMCacheManager_By_Precidate" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitReadLock();
			}
			return result;
		}

		public static CustomerItem GetCustomerItem(string visitorid)
		{
			// Uses exact, case-sensitive string equality, so a null visitorid matches items whose
			// visitorid is null.
			return CRMCacheManager.GetCustomerItem((CustomerItem a) => a.visitorid == visitorid);
		}

		public static bool RemoveCustomerItem(string visitorid)
		{
			bool result = false;
			try
			{
				_LockSlim.EnterWriteLock();
				CRMCacheManager.Customers.RemoveAll((CustomerItem a) => a.visitorid == visitorid);
				// True only means the removal ran without throwing; it is also true when nothing
				// matched.
				result = true;
			}
			catch (Exception ex)
			{
				LogHelper.Log("Del_Customer_Error" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitWriteLock();
			}
			return result;
		}

		public static bool RemoveCustomerAll(Predicate<CustomerItem> match)
		{
			bool result = false;
			try
			{
				_LockSlim.EnterWriteLock();
				CRMCacheManager.Customers.RemoveAll(match);
				result = true;
			}
			catch (Exception ex)
			{
				LogHelper.Log("Remove_CustomerAll_Error" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitWriteLock();
			}
			return result;
		}

		/// <summary>
		/// Upserts by visitorid. A null item returns false without locking.
		/// </summary>
		public static bool AddCustomerItem(CustomerItem item)
		{
			bool result = false;
			bool flag = item == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				try
				{
					_LockSlim.EnterWriteLock();
					CustomerItem customerItem = CRMCacheManager.Customers.Find((CustomerItem a) => a.visitorid == item.visitorid);
					bool flag2 = customerItem == null;
					if (flag2)
					{
						CRMCacheManager.Customers.Add(item);
					}
					else
					{
						// Replaces the existing item in its own slot, so list order is kept. For
						// example, [A(v1), B(v2)] plus C(v2) gives [A, C].
						CRMCacheManager.Customers[CRMCacheManager.Customers.IndexOf(customerItem)] = item;
					}
					result = true;
				}
				catch (Exception ex)
				{
					LogHelper.Log("AddCustomerItem_Error" + ex.ToString());
				}
				finally
				{
					_LockSlim.ExitWriteLock();
				}
			}
			return result;
		}

		/// <summary>
		/// A visitor not yet in the list becomes a new CustomerItem deserialized from obj, stamped
		/// with Config's operator and group and the local time. An existing visitor gets the keys
		/// in obj merged through CheckData.ModifyModel, and the stamping step is not applied to it.
		/// </summary>
		public static bool SaveCustomerInfo(JObject obj)
		{
			if (obj == null)
			{
				return false;
			}
			// A missing or empty visitorid returns false before any lock is taken.
			string visitorid = (string)CheckData.Check_String(obj[Config.visitorid]);
			bool flag = string.IsNullOrEmpty(visitorid);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool result2 = false;
				try
				{
					_LockSlim.EnterWriteLock();
					CustomerItem customerItem = CRMCacheManager.Customers.Find((CustomerItem a) => a.visitorid == visitorid);
					bool flag2 = customerItem == null;
					if (flag2)
					{
						CustomerItem newItem = obj.ToObject<CustomerItem>();
						newItem.owneroid = Config.OperatorID;
						newItem.ownergid = Config.GroupID;
						newItem.updateby = Config.OperatorID;
						newItem.updatetime = DateTime.Now;
						CRMCacheManager.Customers.Add(newItem);
					}
					else
					{
						JToken jtoken = obj;
						// The JSON is flattened to a key/value dictionary so that only the fields
						// present in obj are merged.
						CheckData.ModifyModel<CustomerItem>(customerItem, jtoken.ToObject<Dictionary<string, object>>());
					}
					result2 = true;
				}
				catch (Exception ex)
				{
					LogHelper.Log("AddCustomerItem_Error" + ex.ToString());
				}
				finally
				{
					_LockSlim.ExitWriteLock();
				}
				result = result2;
			}
			return result;
		}

		/// <summary>
		/// With overwrite, each incoming item is upserted in order, so two incoming items with the
		/// same visitorid leave only the later one. Without overwrite, the whole list is appended,
		/// even when some visitorids already exist.
		/// </summary>
		public static bool AddCustomers(List<CustomerItem> list, bool overwrite = true)
		{
			bool result = false;
			bool flag = list == null || list.Count == 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				try
				{
					_LockSlim.EnterWriteLock();
					bool flag2 = overwrite;
					if (flag2)
					{
						for (int i = 0; i < list.Count; i++)
						{
							// Find runs the lambda immediately, so the captured loop variable i
							// reads the current element.
							CustomerItem customerItem = CRMCacheManager.Customers.Find((CustomerItem a) => a.visitorid == list[i].visitorid);
							bool flag3 = customerItem == null;
							if (flag3)
							{
								CRMCacheManager.Customers.Add(list[i]);
							}
							else
							{
								CRMCacheManager.Customers[CRMCacheManager.Customers.IndexOf(customerItem)] = list[i];
							}
						}
					}
					else
					{
						CRMCacheManager.Customers.AddRange(list);
					}
					result = true;
				}
				catch (Exception ex)
				{
					LogHelper.Log("AddCustomers_Error_" + ex.ToString());
				}
				finally
				{
					_LockSlim.ExitWriteLock();
				}
			}
			return result;
		}

		/// <summary>
		/// Merges dicUpdate into the item with this visitorid. If there is none, it returns false,
		/// unless createnew is set, in which case a new item built only from dicUpdate is appended.
		/// </summary>
		public static bool UpdateCustomerItem(string visitorid, Dictionary<string, object> dicUpdate, bool createnew = false)
		{
			bool result = false;
			try
			{
				_LockSlim.EnterWriteLock();
				CustomerItem customerItem = CRMCacheManager.Customers.Find((CustomerItem a) => a.visitorid == visitorid);
				bool flag = customerItem == null;
				if (flag)
				{
					bool flag2 = createnew;
					if (flag2)
					{
						CRMCacheManager.Customers.Add(CheckData.ConvertToModel<CustomerItem>(dicUpdate));
						// Returning inside the try still runs finally, so the write lock is
						// released.
						return true;
					}
					return result;
				}
				else
				{
					CheckData.ModifyModel<CustomerItem>(customerItem, dicUpdate);
					result = true;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("UpdateCustomerItem_Error_" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitWriteLock();
			}
			return result;
		}

		/// <summary>
		/// ToList builds a new list that callers can iterate after the lock is released, but its
		/// elements are the cached objects themselves. Returns null, not an empty list, if func
		/// throws.
		/// </summary>
		public static List<CustomerItem> GetCustomerList(Func<CustomerItem, bool> func)
		{
			List<CustomerItem> result = null;
			_LockSlim.EnterReadLock();
			try
			{
				result = CRMCacheManager.Customers.Where(func).ToList<CustomerItem>();
			}
			catch (Exception ex)
			{
				LogHelper.Log("CRMCacheManager_By_Precidate" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitReadLock();
			}
			return result;
		}

		/// <summary>
		/// Stores item in TempCacheManager, separate from the Customers list, under a key built
		/// from Config.CacheCustomerInfo_visitorid and the visitorid. The expiry, 30 by default, is
		/// passed through unchanged.
		/// </summary>
		public static bool CacheCustomer(CustomerItem item, int expiry = 30)
		{
			bool result = false;
			bool flag = item == null;
			bool result2;
			if (flag)
			{
				result2 = result;
			}
			else
			{
				try
				{
					_LockSlim.EnterWriteLock();
					string key = string.Format(Config.CacheCustomerInfo_visitorid, item.visitorid);
					TempCacheManager.Set(key, item, expiry);
					result = true;
				}
				catch (Exception ex)
				{
					LogHelper.Log("CacheCustomer_Error" + ex.ToString());
					result = false;
				}
				finally
				{
					_LockSlim.ExitWriteLock();
				}
				result2 = result;
			}
			return result2;
		}

		public static CustomerItem GetCacheCustomer(string visitorid)
		{
			try
			{
				_LockSlim.EnterReadLock();
				string key = string.Format(Config.CacheCustomerInfo_visitorid, visitorid);
				// Returning inside the try still runs finally before the value leaves.
				return TempCacheManager.Get<CustomerItem>(key);
			}
			catch (Exception ex)
			{
				LogHelper.Log("GetCacheCustomer_Error" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitReadLock();
			}
			return null;
		}

		/// <summary>
		/// Merges dicUpdate into the temp-cache entry and stores it back with expiry 10, whatever
		/// expiry it was cached with. A visitor with no cached entry is left uncached.
		/// </summary>
		public static void UpdateCacheCustomer(string visitorid, Dictionary<string, object> dicUpdate)
		{
			try
			{
				_LockSlim.EnterReadLock();
				string key = string.Format(Config.CacheCustomerInfo_visitorid, visitorid);
				CustomerItem customerItem = TempCacheManager.Get<CustomerItem>(key);
				bool flag = customerItem != null;
				if (flag)
				{
					CheckData.ModifyModel<CustomerItem>(customerItem, dicUpdate);
					TempCacheManager.Set(key, customerItem, 10);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("GetCacheCustomer_Error" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitReadLock();
			}
		}

		/// <summary>
		/// Removes the temp-cache entry for visitorid using the same key format as CacheCustomer,
		/// and returns TempCacheManager.Remove's result.
		/// </summary>
		public static bool RemoveGetCacheCustomer(string visitorid)
		{
			try
			{
				_LockSlim.EnterReadLock();
				string key = string.Format(Config.CacheCustomerInfo_visitorid, visitorid);
				return TempCacheManager.Remove(key);
			}
			catch (Exception ex)
			{
				LogHelper.Log("GetCacheCustomer_Error" + ex.ToString());
			}
			finally
			{
				_LockSlim.ExitReadLock();
			}
			return true;
		}
	}
}
