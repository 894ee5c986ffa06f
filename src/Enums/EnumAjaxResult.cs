namespace LandaTix.Code.Enums
{
    /// <summary>
    /// Ajax 回复中的键名 (by the member's name)
    /// </summary>
    public enum EnumAjaxResult
    {
        status,
    }
}
