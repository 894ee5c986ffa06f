/*
 * Converts between long permission bitmasks and comma-separated name lists for the operator and
 * account permission enums, and sets, clears and tests bits in such masks. The two string builders
 * walk every enum value and append the name of each one whose bits overlap the mask, skipping all.
 * GetOperatorPermission reverses that by parsing each name through GetTarget and OR-ing it in with
 * AddPermission. The bit helpers return new masks rather than changing any stored state, so
 * callers must keep the returned value.
 */
using LandaTix.Code.Enums;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace LandaTix.Code
{
    public class PermissionHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAccountPermissionString(long value)
        {
            var result = string.Empty;
            // Enum.GetValues returns members sorted by their unsigned binary value, so names come
            // out in ascending bit order.
            IEnumerator enumerator = Enum.GetValues(typeof(EnumAccountPermission)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    EnumAccountPermission current = (EnumAccountPermission)enumerator.Current;
                    // A member matches if it shares any bit with the mask, not only if all its
                    // bits are set; a zero-valued member can never match because the AND yields 0.
                    // For example, mask 5 picks members valued 1 and 4.
                    if (((long)current & value) > 0L && current != EnumAccountPermission.all)
                    {
                        // Each name is followed by a comma, so non-empty output ends with ","; a
                        // mask matching nothing yields an empty string.
                        result += ((object)current).ToString() + ",";
                    }
                }
                return result;
            }
            finally
            {
                // Disposes the enumerator when it implements IDisposable, the same cleanup a
                // foreach loop performs.
                IDisposable disposable = (enumerator as IDisposable);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOperatorPermissionString(long value)
        {
            var result = string.Empty;
            IEnumerator enumerator = Enum.GetValues(typeof(EnumOperatorPermission)).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    EnumOperatorPermission current = (EnumOperatorPermission)enumerator.Current;
                    if (((long)current & value) > 0L && current != EnumOperatorPermission.all)
                    {
                        result += ((object)current).ToString() + ",";
                    }
                }
                return result;
            }
            finally
            {
                IDisposable disposable = (enumerator as IDisposable);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetOperatorPermission(string permissionstr)
        {
            long value = 0L;
            // RemoveEmptyEntries drops the trailing comma that GetOperatorPermissionString leaves,
            // so its output parses back into a mask.
            string[] array = permissionstr.Split(new char[]
            {
                ','
            }, StringSplitOptions.RemoveEmptyEntries);
            bool flag = array.Length != 0;
            if (flag)
            {
                EnumOperatorPermission enumOperatorPermission = EnumOperatorPermission.k0;
                string[] array2 = array;
                int i = 0;
                while (i < array2.Length)
                {
                    string name = array2[i];
                    // Enum.Parse throws ArgumentException for a name that is not a member,
                    // aborting the whole conversion; matching is case-sensitive and numeric text
                    // is also accepted.
                    enumOperatorPermission = PermissionHelper.GetTarget(name);
                    // Names resolving to zero or to all contribute no bits, so listing all does
                    // not grant everything.
                    bool flag2 = (long)enumOperatorPermission != 0L && enumOperatorPermission != EnumOperatorPermission.all;
                    if (flag2)
                    {
                        // A name repeated in the list only sets its bits once, since OR with bits
                        // already present leaves the mask unchanged.
                        bool flag3 = !PermissionHelper.CheckPermission(value, enumOperatorPermission);
                        if (flag3)
                        {
                            value = PermissionHelper.AddPermission(value, enumOperatorPermission);
                        }
                    }
                    i++;
                }
            }
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnumOperatorPermission GetTarget(string name)
        {
            return (EnumOperatorPermission)Enum.Parse(typeof(EnumOperatorPermission), name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EnumOperatorPermission GetTarget(long value)
        {
            // Any long is cast directly, so values with no matching member or with several bits
            // set come through unchanged.
            return (EnumOperatorPermission)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long RemovePermission(long value, EnumOperatorPermission permission)
        {
            // Clears every bit set in permission and keeps the rest; e.g. 7 with permission 2
            // gives 5.
            return value & ~(long)permission;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long RemovePermission(long value, long permission)
        {
            return value & ~permission;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long AddPermission(long value, EnumOperatorPermission permission)
        {
            return value | (long)permission;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long AddPermission(long value, long permission)
        {
            return value | permission;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPermission(long value, EnumOperatorPermission permission)
        {
            // True when any bit overlaps; e.g. mask 4 against permission 6 gives true even though
            // bit 2 is unset.
            return (value & (long)permission) > 0L;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPermission(EnumOperatorPermission value, EnumOperatorPermission permission)
        {
            return ((long)value & (long)permission) > 0L;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAccountPermission(EnumAccountPermission value, EnumAccountPermission permission)
        {
            // Same any-bit overlap test as CheckPermission, applied to account permissions.
            return ((long)value & (long)permission) > 0L;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAccountPermission(long value, EnumAccountPermission permission)
        {
            return (value & (long)permission) > 0L;
        }
    }
}
