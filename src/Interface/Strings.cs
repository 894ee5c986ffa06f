namespace LandaTix.Code.Interface
{
    /// <summary>
    /// 成员接口: the member list and member update endpoints, and the error dialog's texts (script values).
    /// </summary>
    public static class Strings
    {
        public const string Web_Login_WithAuth = "/api/members/getusers";
        public const string Web_User_WithAuth = "/api/members/updateuser";
        public const string Web_ERROR = "'错误'";
        public const string Common_NetworkException = "网络异常：";
    }
}
