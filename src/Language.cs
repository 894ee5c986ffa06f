namespace LandaTix.Code
{
    /// <summary>
    /// Field names of the server's JSON replies (JSMain.19.cs).
    /// </summary>
    public static class Language
    {
        public const string StrCode = "code";
        public const string StrData = "data";
        // 错误码 (JSSettings.110.cs: the alert formats the code in)
        public const string String5 = "（错误码：{0}）";

        /// <summary>
        /// 隐藏的字符串: strings looked up by number are not decoded; each reads as empty.
        /// </summary>
        public static string strvalue(int id)
        {
            return string.Empty;
        }
    }
}
