/*
 * Exposes numbered strings as static read-only properties; each getter calls EncodedStrings.Get
 * with the number in its name on every read, so nothing is cached here. Three of the numbers also
 * appear in Sys_Resource_String, which returns string.Empty instead of calling the lookup.
 */
namespace LandaTix.Code.Common
{
    /// <summary>
    /// 隐藏的字符串 (JSSettings.UserSystemSettings.cs: Std.StringN, the numbered string table): not decoded, each reads as empty.
    /// </summary>
    public static class Std
    {
        public static string String9778 { get { return EncodedStrings.Get(9778); } }
        public static string String9840 { get { return EncodedStrings.Get(9840); } }
        public static string String11262 { get { return EncodedStrings.Get(11262); } }
        public static string String11286 { get { return EncodedStrings.Get(11286); } }
        public static string String19316 { get { return EncodedStrings.Get(19316); } }
        public static string String102950 { get { return EncodedStrings.Get(102950); } }
        public static string String120510 { get { return EncodedStrings.Get(120510); } }
        public static string String120688 { get { return EncodedStrings.Get(120688); } }
    }
}
