namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 隐藏的字符串表 (JSSettings.PrivacyLists.cs looks its paths, keys and scripts up by number here): not
    /// decoded, every number reads as empty.
    /// </summary>
    public static class GlobalContext
    {
        public static string GetLang(int id)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 隐藏的字符串表 (JSSettings.FastReplyExport.cs, "str" + number): not decoded, every name reads as empty.
    /// </summary>
    public static class LangHelper
    {
        public static string GetLang(string name)
        {
            return string.Empty;
        }
    }
}
