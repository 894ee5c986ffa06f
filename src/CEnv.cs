namespace LandaTix.Code
{
    /// <summary>
    /// Setting names and the error texts the polling hands to FMain.SynchData_OnError (an error
    /// is recognised by the text it starts with).
    /// </summary>
    public static class CEnv
    {
        public const string SETTING_AUTO_UPDATE = "AutoUpdate";

        public const string ERROR_INVALID_USER = "用户未登录";
        public const string ERROR_INVALID_TOKEN = "登录已过期";
        public const string ERROR_ACCOUNT_ISDONGJIE = "账号已冻结";
        public const string ERROR_ACCOUNT_ISNORESOURCE = "無資源權限";
        public const string ERROR_CHONGFU = "账号已在别处登录";
        public const string ERROR_DEC_KEY = "密钥错误";
        public const string ERROR_NO_DATABASE = "数据库加载失败";
    }
}
