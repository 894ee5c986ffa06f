/*
 * Keeps the server paths for changing a user's mobile number, password, do-not-disturb setting and
 * email, reached through the one shared app3.Default, plus a page message about the changed mobile
 * number.
 */
namespace LandaTix.Code
{
    /// <summary>
    /// 接口设置: the server paths JSSettings.MobileDisturbEmail.cs posts to.
    /// </summary>
    public sealed class app3
    {
        public static app3 Default { get; } = new app3();

        public string Request_head { get { return "/user/mobile/modify"; } }
        public string Update_Passwd { get { return "/user/password/modify/complete"; } }
        public string Update_Disturb { get { return "/user/disturb/modify"; } }
        public string Update_Email { get { return "/user/email/modify/complete"; } }
    }

    /// <summary>
    /// 页面提示
    /// </summary>
    public static class CommonString
    {
        public const string RefreshFriendJS = "手机号码已修改";
    }
}
