namespace LandaTix.Code.Enums
{
    /// <summary>
    /// 回复中的键名, by their names (JSSettings.SettingItems.cs: EnumJson.errorcode.ToString())
    /// </summary>
    public enum EnumJson
    {
        errorcode,
        data
    }
}
