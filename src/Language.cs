namespace LandaTix.Code
{
    /// <summary>
    /// Field names of the server's JSON replies (JSMain.UpdateFavorites.cs).
    /// </summary>
    public static class Language
    {
        public const string StrCode = "code";
        public const string StrData = "data";
        // 错误码 (JSSettings.AgentServer.cs: the alert formats the code in)
        public const string String5 = "（错误码：{0}）";

        /// <summary>
        /// 隐藏的字符串: strings looked up by number are not decoded; each reads as empty.
        /// </summary>
        public static string strvalue(int id)
        {
            return string.Empty;
        }

        // 隐藏的字符串 (JSSettings.CustomSmtp.cs: Language.Lang_N): not decoded, each reads as empty.
        public static string Lang_9778 { get { return strvalue(9778); } }
        public static string Lang_9840 { get { return strvalue(9840); } }
        public static string Lang_11262 { get { return strvalue(11262); } }
        public static string Lang_11286 { get { return strvalue(11286); } }
        public static string Lang_19316 { get { return strvalue(19316); } }
        public static string Lang_102950 { get { return strvalue(102950); } }
        public static string Lang_119294 { get { return strvalue(119294); } }
        public static string Lang_119364 { get { return strvalue(119364); } }
        public static string Lang_119414 { get { return strvalue(119414); } }
        public static string Lang_119496 { get { return strvalue(119496); } }
    }
}
