using System;
using LandaTix.Code.Common;

namespace LandaTix.Code.Util
{
    /// <summary>
    /// 类型转换 (lenient: an unreadable value gives 0 or "")
    /// </summary>
    public static class TypeConvert
    {
        public static int ToInt32(object value)
        {
            return CheckData.Check_Int(value);
        }

        public static string ToString(object value)
        {
            return CheckData.Check_String(value);
        }
    }

    public static class HttpUtility
    {
        /// <summary>
        /// 拼接地址: one '/' between the base and the path.
        /// </summary>
        public static string UrlCombin(string baseUrl, string path)
        {
            return (baseUrl ?? string.Empty).TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/');
        }
    }
}
