/*
 * Holds the key names and request paths that several settings pieces read from or send to the
 * server, grouped by the piece that uses them. JK uses capitalized keys while ParseData uses lower
 * case, so the two are not interchangeable.
 */
namespace LandaTix.Code
{
    /// <summary>
    /// 回复中的键名 (JSSettings.DingdongSetting.cs): {ErrorCode, Data}
    /// </summary>
    public static class JK
    {
        public const string ErrorCode = "ErrorCode";
        public const string Data = "Data";
    }

    /// <summary>
    /// 回复中的键名 (JSSettings.FindRemind.cs)
    /// </summary>
    public static class ParseData
    {
        public const string code = "code";
        public const string data = "data";
    }

    /// <summary>
    /// 系统设置项目的路径 (JSSettings.SettingItems.cs)
    /// </summary>
    public static class UrlConstant
    {
        public const string url_getsettingitems = "/api/setting/getsettingitems";
        public const string url_savesettingvalue = "/api/setting/savesettingvalue";
        public const string url_savebasesettting = "/api/setting/savebasesetting";
    }

    /// <summary>
    /// 用户设置的路径 (JSSettings.UserSetting.cs)
    /// </summary>
    public static class UrlPath
    {
        public static class User
        {
            public static class Url
            {
                /// <summary>
                /// Both user-setting paths start with "/User/" in capitals, unlike the lower-case
                /// "/api/setting/" paths.
                /// </summary>
                public const string Get_UserSetting = "/User/GetUserSetting";
                public const string Upd_UserSetting = "/User/UpdUserSetting";
            }
        }
    }
}
