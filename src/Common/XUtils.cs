namespace LandaTix.Code.Common
{
    /// <summary>
    /// 隐藏的字符串 (JSMain.FileCustomerKnowledge.cs reads its paths and keys by number here): not decoded, every
    /// number reads as empty.
    /// </summary>
    public static class XUtils
    {
        public static readonly string ___11262 = string.Empty;
        public static readonly string ___11286 = string.Empty;
        public static readonly string ___18680 = string.Empty;
        public static readonly string ___18702 = string.Empty;
        public static readonly string ___105640 = string.Empty;
        public static readonly string ___105714 = string.Empty;
        public static readonly string ___155648 = string.Empty;
        public static readonly string ___155714 = string.Empty;
        public static readonly string ___155756 = string.Empty;
        public static readonly string ___155800 = string.Empty;
    }
}
