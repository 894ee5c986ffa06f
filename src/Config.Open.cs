using LandaTix.Code.Models;

namespace LandaTix.Code
{
    /// <summary>
    /// 打开页面: the values the settings page's applyOpen puts into the addresses it opens.
    /// </summary>
    public partial class Config
    {
        public static string AccountPassword = string.Empty;            //当前登录坐席-密码（为空时打开填写密码页面）
        public static string QRCodeContent = string.Empty;              //二维码内容
        public static string InviteURL = string.Empty;                  //邀请链接
        public static string RoomOpenID = string.Empty;                 //房间OpenID
        public static UserItem CurrentUser = null;                      //当前用户
        public static int UnreadMomentsInformCount = 0;                 //未读动态提醒数
    }
}
