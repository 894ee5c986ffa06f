/*
 * Server paths, appended to the server address, for reading and saving user settings and for
 * checking for and starting a client update.
 */
namespace LandaTix.Code
{
    /// <summary>
    /// 接口地址
    /// </summary>
    public static class ApiList
    {
        public const string UserSetting_Get = "/api/usersetting/get";
        public const string UserSetting_Set = "/api/usersetting/set";
    }

    /// <summary>
    /// 公共接口地址
    /// </summary>
    public static class ServerAPI
    {
        public const string commApi_CheckVersion = "/api/version/check";
        public const string commApi_BeginUpdate = "/api/version/beginUpdate";
    }
}
