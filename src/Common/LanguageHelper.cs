namespace LandaTix.Code.Common
{
    /// <summary>
    /// 界面文字 by item (JSSettings.69.cs): the paths, reply keys and script pieces are Res.Lang entries named as the item.
    /// </summary>
    public static partial class LanguageHelper
    {
        public static string GetText(LanguageItem item)
        {
            return Res.Lang.ResourceManager.GetString(item.ToString()) ?? string.Empty;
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
