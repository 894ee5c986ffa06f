namespace LandaTix.Code.Common
{
    /// <summary>
    /// 界面文字 by item (JSSettings.QuotaList.cs): the paths, reply keys and script pieces are Res.Lang entries named as the item.
    /// </summary>
    public static partial class LanguageHelper
    {
        public static string GetText(LanguageItem item)
        {
            return Res.Lang.ResourceManager.GetString(item.ToString()) ?? string.Empty;
        }

        /// <summary>
        /// 语言表: hidden strings looked up by number (JSMain.GetData.cs). Not decoded: every number reads
        /// as empty.
        /// </summary>
        public static string GetValue(int id)
        {
            return string.Empty;
        }
    }

    public enum LanguageItem
    {
        GetSettingUrl,
        GetTypeSettingUrl,
        SettingType,
        MsgErrorCode,
        MsgData,
        ErrorScriptPrefix,
        ErrorScriptSuffix,
        LogGetPrivateMessage,
        GetQuotaListUrl
    }
}
