namespace LandaTix.Code.Common
{
    /// <summary>
    /// 隐藏的字符串 (JSSettings.OperatorPermission.cs looks its paths, keys and scripts up by number here): not decoded,
    /// every number reads as empty.
    /// </summary>
    public static class IniLanguage
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
