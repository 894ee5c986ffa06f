namespace LandaTix.Code
{
    /// <summary>
    /// 设置窗口: the paths and reply keys the settings pieces read from Config.
    /// </summary>
    public partial class Config
    {
        // 修改密码 / 重置密码
        public const string Setting_ChangePassword = "/user/password/modify/complete";
        public const string Setting_ResetPassword = "/user/password/reset";
        // 回复中的状态码和数据
        public const string Key_MXResponse_code = "code";
        public const string Key_MXResponse_data = "data";
        public const string RetCode = "code";
        public const string RetData = "data";
        public const string DATA_STATUS_CODE = "code";
        public const string DATA_STATUS_MESSAGE = "message";
    }
}
