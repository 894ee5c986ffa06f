namespace LandaTix.Code.Common
{
    /// <summary>
    /// 隐藏的字符串表 (looked up by number): not decoded, every number reads as empty.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
