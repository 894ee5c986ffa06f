namespace LandaTix.Code.Common
{
    /// <summary>
    /// 语言表: hidden strings looked up by number (JSMain.43.cs). Not decoded: every number reads
    /// as empty.
    /// </summary>
    public static class LanguageHelper
    {
        public static string GetValue(int id)
        {
            return string.Empty;
        }
    }
}
