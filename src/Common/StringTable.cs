namespace LandaTix.Code.Common
{
    /// <summary>
    /// 字符串表: the code's own hidden strings, looked up by number (JSMain.30.cs). Not decoded:
    /// every number reads as empty.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
