using System;

namespace LandaTix.Code.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// A new unique id: a fresh GUID read as a positive 64-bit number, in decimal.
        /// </summary>
        public static string GetGuidLongString()
        {
            return (BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue).ToString();
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 按编号取资源字符串: a hidden string, not decoded; every number reads as empty.
        /// </summary>
        public static string GetResourcesString(int id)
        {
            return string.Empty;
        }
    }
}
