namespace LandaTix.Code.Common
{
    /// <summary>
    /// Key names of the server's reply (JSMain.UploadFilesDepts.cs): result code and message.
    /// </summary>
    public static class JCode
    {
        public const string Code = "code";
        public const string Message = "msg";
    }

    /// <summary>
    /// Key name of a reply's data.
    /// </summary>
    public static class JKey
    {
        public const string Data = "data";
    }

    /// <summary>
    /// Key names of the main page's JSON.
    /// </summary>
    public static class JKey_Main
    {
        public const string Session = "session";
    }

    /// <summary>
    /// Key names of the reply of the settings requests (JSMain.UserUpdate.cs).
    /// </summary>
    public static class ResSetting
    {
        public const string STR_CODE = "code";
        public const string STR_DATA = "data";
    }

    /// <summary>
    /// Log prefixes (JsMain_Diaoyong.cs).
    /// </summary>
    public static class strings
    {
        public const string error = "JsMain_Diaoyong 错误:";
    }
}
