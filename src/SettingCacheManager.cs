/*
 * Keeps process-wide in-memory lists of operators, roles, operator groups, functions and
 * dictionary entries, all guarded by a single shared ReaderWriterLockSlim. Readers take the read
 * lock and writers take the write lock, so a writer on any one list blocks readers of every list.
 * Add methods upsert by id and store the caller's objects themselves, and Update methods change
 * the cached object in place. Lookups return those same objects, or new lists holding them. Every
 * public method catches its own exceptions and logs them, so failure shows up only as a null
 * result or false, never as a thrown exception.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LandaTix.Code {
    /// <summary>
    /// 配置缓存管理
    /// </summary>
    public class SettingCacheManager {
        /// <summary>
        /// Single lock shared by all five lists. Created with the default policy, so a thread that
        /// already holds it cannot enter it again.
        /// </summary>
        static ReaderWriterLockSlim _LockSlim;
        /// <summary>
        /// Operator cache, keyed by id through the upsert logic below. Order is insertion order,
        /// and the list getters sort by id on the way out.
        /// </summary>
        static List<OperatorItem> Operators;
        static List<RoleItem> Roles;
        static List<OperatorGroupItem> Groups;
        static List<FunctionItem> Functions;
        /// <summary>
        /// Dictionary cache. Unlike the others, it can be read back sorted either by id or by seq.
        /// </summary>
        static List<DictionaryItem> Dicts;

        /// <summary>
        /// The static constructor fills every field before first use, so the lists start empty
        /// rather than null.
        /// </summary>
        static SettingCacheManager() {
            _LockSlim = new ReaderWriterLockSlim();
            Operators = new List<OperatorItem>();
            Roles = new List<RoleItem>();
            Groups = new List<OperatorGroupItem>();
            Functions = new List<FunctionItem>();
            Dicts = new List<DictionaryItem>();
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        public static void Clear() {
            // Empties all five lists in one write-locked step, so no reader can see some lists
            // cleared and others still full.
            try {
                _LockSlim.EnterWriteLock();
                // The static constructor already assigns all of these, so each null check only
                // matters if a field were later set to null.
                if (Operators != null) {
                    Operators.Clear();
                }
                if (Roles != null) {
                    Roles.Clear();
                }
                if (Groups != null) {
                    Groups.Clear();
                }
                if (Functions != null) {
                    Functions.Clear();
                }
                if (Dicts != null) {
                    Dicts.Clear();
                }
            } catch (Exception ex) {
                // Failures are logged and swallowed, so callers cannot tell whether the clear
                // succeeded.
                LogHelper.Log("SettingCacheManager->Clear:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
        }

        /// <summary>
        ///  获取(按条件)运营商
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static OperatorItem GetOperatorItem(Func<OperatorItem, bool> func) {
            // Returns the first operator, in stored order, that satisfies the caller's predicate,
            // or null. The predicate runs while the read lock is held. If it calls back into this
            // class, the nested EnterReadLock is refused with LockRecursionException, and this
            // call logs the error and returns null.
            OperatorItem model = null;
            _LockSlim.EnterReadLock();
            try {
                // A null func makes Where throw ArgumentNullException, which is caught here, so
                // the result is null rather than an error.
                model = Operators.Where(func).FirstOrDefault();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetOperatorItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return model;
        }

        /// <summary>
        /// 获取(单条)运营商
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static OperatorItem GetOperatorItem(int id) {
            OperatorItem item = null;
            _LockSlim.EnterReadLock();
            try {
                // List.Find scans in order and returns the first element with the matching id, or
                // null. The returned object is the cached instance itself, not a copy.
                item = Operators.Find(a => a.id == id);
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetOperatorItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 获取(单条)岗位数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static RoleItem GetRoleItem(int id) {
            RoleItem item = null;
            _LockSlim.EnterReadLock();
            try {
                // Same first-match-by-id lookup over Roles. A result of null means either no match
                // or a logged failure.
                item = Roles.Find(a => a.id == id);
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetRoleItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 获取(单条)运营商组数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static OperatorGroupItem GetOperatorGroupItem(int id) {
            OperatorGroupItem item = null;
            _LockSlim.EnterReadLock();
            try {
                // Same first-match-by-id lookup over Groups.
                item = Groups.Find(a => a.id == id);
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetOperatorGroupItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// 清除运营商
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool RemoveOperatorItem(int id) {
            // Removes every operator with the given id. It returns true even when no entry
            // matched, so true means only that no exception occurred.
            bool result;
            try {
                _LockSlim.EnterWriteLock();
                // RemoveAll deletes every match, not just the first, so any duplicates that
                // reached the list are all dropped.
                Operators.RemoveAll(a => a.id == id);
                result = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->RemoveOperatorItem:" + ex.ToString());
                result = false;
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 清除岗位数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool RemoveRoleItem(int id) {
            bool result;
            try {
                _LockSlim.EnterWriteLock();
                // Same removal for roles: all entries with this id go, and a missing id still
                // returns true.
                Roles.RemoveAll(a => a.id == id);
                result = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->RemoveRoleItem:" + ex.ToString());
                result = false;
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// 清除运营商组数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool RemoveOperatorGroupItem(int id) {
            bool result;
            try {
                _LockSlim.EnterWriteLock();
                // Same removal for operator groups.
                Groups.RemoveAll(a => a.id == id);
                result = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->RemoveOperatorGroupItem:" + ex.ToString());
                result = false;
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return result;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加运营商数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddOperatorItem(OperatorItem item) {
            // Upsert: replaces the cached operator that has the same id, or appends the item if
            // there is none. A null item returns false without taking the lock.
            bool success = false;
            if (item == null) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                // The search and the replacement happen under one write lock, so two concurrent
                // upserts of the same id cannot both append.
                var operatorItem = Operators.Find(a => a.id == item.id);
                if (operatorItem == null) {
                    Operators.Add(item);
                } else {
                    // The slot is found by IndexOf on the instance that Find returned, and the
                    // caller's object is stored in it. Later changes the caller makes to that
                    // object are visible through the cache.
                    Operators[Operators.IndexOf(operatorItem)] = item;
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddOperatorItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加岗位数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddRoleItem(RoleItem item) {
            bool success = false;
            // Role upsert, following the same rules as AddOperatorItem.
            if (item == null) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                var roleItem = Roles.Find(a => a.id == item.id);
                if (roleItem == null) {
                    Roles.Add(item);
                } else {
                    // Overwrites the first role slot that holds the matching instance, keeping its
                    // position in the list.
                    Roles[Roles.IndexOf(roleItem)] = item;
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddRoleItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加运营商组数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool AddOperatorGroupItem(OperatorGroupItem item) {
            bool success = false;
            // Group upsert, following the same rules as AddOperatorItem.
            if (item == null) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                var operatorGroup = Groups.Find(a => a.id == item.id);
                if (operatorGroup == null) {
                    Groups.Add(item);
                } else {
                    Groups[Groups.IndexOf(operatorGroup)] = item;
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddOperatorGroupItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加运营商列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddOperators(List<OperatorItem> list) {
            bool success = false;
            // Bulk operator upsert. A null or empty list returns false, so false here can also
            // mean nothing to do, not only an error.
            if (list == null || list.Count == 0) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                // Entries are applied one at a time under a single write lock. If one throws, the
                // earlier entries stay applied, the rest are skipped, and the result is false.
                for (int i = 0; i < list.Count; i++) {
                    // Duplicate ids in the input collapse to the last one. For example, with an
                    // empty cache and input ids [5, 5], the first 5 is appended, then Find sees it
                    // and the second 5 replaces it, leaving one entry.
                    var item = Operators.Find(a => a.id == list[i].id);
                    if (item == null) {
                        Operators.Add(list[i]);
                    } else { Operators[Operators.IndexOf(item)] = list[i]; }
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddOperators:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加角色列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddRoleIs(List<RoleItem> list) {
            bool success = false;
            // Bulk role upsert with the same empty-input, partial-apply and last-duplicate-wins
            // behaviour as AddOperators.
            if (list == null || list.Count == 0) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                for (int i = 0; i < list.Count; i++) {
                    // Each lookup is a linear scan, so loading n items into a list of m entries
                    // costs about n times (m plus n) comparisons.
                    var item = Roles.Find(a => a.id == list[i].id);
                    if (item == null) {
                        Roles.Add(list[i]);
                    } else { Roles[Roles.IndexOf(item)] = list[i]; }
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddRoleIs:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加组列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddGroups(List<OperatorGroupItem> list) {
            bool success = false;
            // Bulk group upsert, following the same rules as AddOperators.
            if (list == null || list.Count == 0) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                for (int i = 0; i < list.Count; i++) {
                    var item = Groups.Find(a => a.id == list[i].id);
                    if (item == null) {
                        Groups.Add(list[i]);
                    } else { Groups[Groups.IndexOf(item)] = list[i]; }
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddGroups:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加功能列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddFunctions(List<FunctionItem> list) {
            bool success = false;
            // Bulk function upsert. Entries are matched by id only, even though GetFunctionItem
            // looks them up by kind and sub.
            if (list == null || list.Count == 0) { return success; }
            try {
                _LockSlim.EnterWriteLock();
                for (int i = 0; i < list.Count; i++) {
                    var item = Functions.Find(a => a.id == list[i].id);
                    if (item == null) {
                        Functions.Add(list[i]);
                    } else { Functions[Functions.IndexOf(item)] = list[i]; }
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddFunctions:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        ///  更新运营商数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dicUpdate"></param>
        /// <returns></returns>
        public static bool UpdateOperatorItem(int id, Dictionary<string, object> dicUpdate) {
            // Applies name/value changes to the cached operator in place through
            // CheckData.ModifyModel. It returns false when the id is absent or the helper throws.
            bool success = false;
            try {
                _LockSlim.EnterWriteLock();
                var item = Operators.Find(a => a.id == id);
                // The early return still passes through finally, so the write lock is released on
                // this path as well.
                if (item == null) {
                    return success;
                }
                // The change happens in place while the write lock is held. Readers that already
                // hold a reference to this object see the change with no lock at all.
                CheckData.ModifyModel<OperatorItem>(item, dicUpdate);
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->UpdateOperatorItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        ///  更新运营商数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool UpdateOperatorItem(int id, object obj) {
            // Same in-place update, but the values come from an object merged through
            // CheckData.MergeModel instead of a dictionary.
            bool success = false;
            try {
                _LockSlim.EnterWriteLock();
                var item = Operators.Find(a => a.id == id);
                if (item == null) {
                    return success;
                }
                // A failure partway through the merge is logged, and whatever fields were already
                // changed stay changed.
                CheckData.MergeModel<OperatorItem>(item, obj);
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->UpdateOperatorItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// 更新角色数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dicUpdate"></param>
        /// <returns></returns>
        public static bool UpdateRoleItem(int id, Dictionary<string, object> dicUpdate) {
            // In-place role update by dictionary. It returns false for a missing id or on failure.
            bool success = false;
            try {
                _LockSlim.EnterWriteLock();
                var item = Roles.Find(a => a.id == id);
                if (item == null) {
                    return success;
                }
                CheckData.ModifyModel<RoleItem>(item, dicUpdate);
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->UpdateRoleItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// 更新运营商组数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dicUpdate"></param>
        /// <returns></returns>
        public static bool UpdateOperatorGroupItem(int id, Dictionary<string, object> dicUpdate) {
            // In-place group update by dictionary, following the same rules as UpdateRoleItem.
            bool success = false;
            try {
                _LockSlim.EnterWriteLock();
                var item = Groups.Find(a => a.id == id);
                if (item == null) {
                    return success;
                }
                CheckData.ModifyModel<OperatorGroupItem>(item, dicUpdate);
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->UpdateOperatorGroupItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// 获取(条件)运营商数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<OperatorItem> GetOperatorList(Func<OperatorItem, bool> func = null) {
            // Returns a new list of the operators that match, sorted by id. A null func selects
            // all of them. The result is null on failure.
            List<OperatorItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                // ToList copies the references into a new list while the lock is held, so callers
                // can iterate the result after the lock is released. The elements are still the
                // shared cached objects.
                list = Operators.Where(func ?? (a => true)).OrderBy(a => a.id).ToList();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetOperatorList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取(条件)角色数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<RoleItem> GetRoleList(Func<RoleItem, bool> func = null) {
            List<RoleItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                // OrderBy is a stable sort, so roles with equal ids keep their insertion order in
                // the result.
                list = Roles.Where(func ?? (a => true)).OrderBy(a => a.id).ToList();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetRoleList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取(条件)运营商组数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<OperatorGroupItem> GetGroupList(Func<OperatorGroupItem, bool> func = null) {
            List<OperatorGroupItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                // Filtered group snapshot sorted by id. An empty cache gives an empty list, not
                // null.
                list = Groups.Where(func ?? (a => true)).OrderBy(a => a.id).ToList();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetGroupList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取(条件)功能数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<FunctionItem> GetFunctionList(Func<FunctionItem, bool> func = null) {
            List<FunctionItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                // Filtered function snapshot sorted by id.
                list = Functions.Where(func ?? (a => true)).OrderBy(a => a.id).ToList();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetFunctionList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取(单条)功能数据
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        public static FunctionItem GetFunctionItem(EnumFunction kind, int sub = 0) {
            // Finds a function by enum kind plus sub, where sub defaults to 0. For example, kind
            // with value 3 and no sub matches the first entry whose kind is 3 and sub is 0.
            FunctionItem item = null;
            _LockSlim.EnterReadLock();
            try {
                // The enum is cast to int because the stored kind is compared as an int. Entries
                // with a different sub never match, even when the kind matches.
                item = Functions.Find(a => (int)kind == a.kind && a.sub == sub);
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetFunctionItem:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return item;
        }

        /// <summary>
        /// （存在，更新； 不存在 添加）添加字典列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddDicts(List<DictionaryItem> list) {
            bool success = false;
            // Bulk dictionary upsert. As with the other bulk loads, empty input returns false
            // before the lock is taken.
            if (list == null || list.Count == 0) {
                return success;
            }
            try {
                _LockSlim.EnterWriteLock();
                for (int i = 0; i < list.Count; i++) {
                    // Dictionary entries are keyed by id alone, so two entries with the same id
                    // but different seq values cannot coexist.
                    var item = Dicts.Find(a => a.id == list[i].id);
                    if (item == null) {
                        Dicts.Add(list[i]);
                    } else {
                        // Replacing in place keeps the entry's insertion position, which decides
                        // the order among equal seq values in GetDictListOrderBySeq.
                        Dicts[Dicts.IndexOf(item)] = list[i];
                    }
                }
                success = true;
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->AddDicts:" + ex.ToString());
            } finally {
                _LockSlim.ExitWriteLock();
            }
            return success;
        }

        /// <summary>
        /// 获取(条件)字典数据
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<DictionaryItem> GetDictList(Func<DictionaryItem, bool> func = null) {
            // Filtered dictionary snapshot sorted by id. It returns null only if the predicate or
            // the sort throws.
            List<DictionaryItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                list = Dicts.Where(func ?? (a => true)).OrderBy(a => a.id).ToList();
            } catch (Exception ex) {
                LogHelper.Log("SettingCacheManager->GetDictList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }

        /// <summary>
        /// 获取(条件)字典数据(根据序号)
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public static List<DictionaryItem> GetDictListOrderBySeq(Func<DictionaryItem, bool> func = null) {
            // Same filter as GetDictList, but sorted by seq. Entries with equal seq stay in
            // insertion order because OrderBy is stable.
            List<DictionaryItem> list = null;
            _LockSlim.EnterReadLock();
            try {
                // For example, entries with seq values 2, 1 and 2, stored in that order, come back
                // as the 1 first, then the two 2s in their original order.
                list = Dicts.Where(func ?? (a => true)).OrderBy(a => a.seq).ToList();
            } catch (Exception ex) {
                // The error is logged under the GetDictList label, so log lines from the two
                // dictionary getters look the same.
                LogHelper.Log("SettingCacheManager->GetDictList:" + ex.ToString());
            } finally {
                _LockSlim.ExitReadLock();
            }
            return list;
        }
    }
}
