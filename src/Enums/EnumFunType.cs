namespace LandaTix.Code.Enums
{
    /// <summary>
    /// 账号功能项
    /// </summary>
    public enum EnumFunType
    {
        isExpire
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    public enum EnumLoginResult
    {
        login_success,
        login_fail
    }
}
