namespace LandaTix.Code.SysUpEx
{
    /// <summary>
    /// CRM接口地址: the token paths, read from the application settings (CRMGetToken, CRMRefreshToken),
    /// appended to Config.ServerURL.
    /// </summary>
    public static class ConstPort
    {
        public static string GetToken { get { return Properties.Settings.Default.CRMGetToken; } }

        public static string RefreshToken { get { return Properties.Settings.Default.CRMRefreshToken; } }
    }

    /// <summary>
    /// CRM常量
    /// </summary>
    public static class ConstVal
    {
        public const string STR_TOKEN_PARAM_ERROR = "获取CRM令牌失败，请重新登录";
    }
}
