/*
 * Provides a fixed set of numbered string properties whose getters all return string.Empty
 * directly, without any lookup. Unlike Std, which calls EncodedStrings.Get for some of the same
 * numbers, nothing here depends on other code, and every member always yields the same empty
 * value.
 */
namespace LandaTix.Code.Common
{
    /// <summary>
    /// 系统资源字符串 (JSMain.LoadPage.cs): names that carry the hidden table's ids. Not decoded: each
    /// reads as empty.
    /// </summary>
    public static class Sys_Resource_String
    {
        public static string String11262 { get { return string.Empty; } }
        public static string String11286 { get { return string.Empty; } }
        public static string String19316 { get { return string.Empty; } }
        public static string String43142 { get { return string.Empty; } }
        public static string String55566 { get { return string.Empty; } }
        public static string String169008 { get { return string.Empty; } }
        public static string String169074 { get { return string.Empty; } }
        public static string String169148 { get { return string.Empty; } }
        public static string String169208 { get { return string.Empty; } }
        public static string String169282 { get { return string.Empty; } }
    }
}
