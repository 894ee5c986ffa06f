namespace LandaTix.Code.CDefine
{
    /// <summary>
    /// 隐藏的字符串 (hidden strings): JSSettings.Applets.cs reads its keys as <c>119.Ix(n)</c>; not
    /// decoded, every number reads as empty.
    /// </summary>
    public static class node_utils
    {
        public enum ExportFunEnum
        {
            語音轉寄語音MT
        }
    }

    public static class IntIxExtensions
    {
        public static string Ix(this int table, int id)
        {
            return string.Empty;
        }
    }
}
