namespace MiChatResources
{
    /// <summary>
    /// 资源名 (JSMain.LoginArgs.cs): the login path, the page's login message function and the local
    /// setting that keeps the page's test login.
    /// </summary>
    public static class Resource
    {
        public const string URL_Login = "/chat/api/Chat/Login";
        public const string Function_MainShowLoginMessageBox = "MainShowLoginMessageBox";
        public const string LocalSetting_TestLogin = "TestLogin";
    }
}
