namespace LandaTix.Code
{
    /// <summary>
    /// 回复中的键名: the keys the settings pieces read from the server's replies, by the names each piece uses.
    /// </summary>
    public static class ApiDataKeys
    {
        public const string Code = "code";
        public const string Setting = "setting";
    }

    public static class CJsonKeyName
    {
        public const string code = "code";
        public const string data = "data";
    }

    public static class FieldName
    {
        public const string Code = "code";
        public const string Data = "data";
    }

    /// <summary>
    /// 提示框标题
    /// </summary>
    public static class RString
    {
        public const string System = "系统提示";
    }
}
