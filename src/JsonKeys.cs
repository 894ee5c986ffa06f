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

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 回复中的键名 (JSSettings.179.cs)
    /// </summary>
    public static class Data
    {
        public const string state = "state";
        public const string msg = "msg";
    }

    /// <summary>
    /// 回复中的键名 (JSSettings.129.cs)
    /// </summary>
    public static class Dictionary
    {
        public const string ErrorCode = "code";
        public const string Data = "data";
    }
}

namespace LandaTix.Code
{
    /// <summary>
    /// 页面脚本的开头和结尾
    /// </summary>
    public static class Constant
    {
        public const string JSMETHOD_JS003 = "alert('";
        public const string JSMETHOD_END = "');";
    }
}
