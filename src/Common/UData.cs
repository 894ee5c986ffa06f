namespace LandaTix.Code.Common
{
    /// <summary>
    /// 用户数据 (JSMain.EnterpriseMemberFriend.cs): the logged-in operator as the avatar upload reads and writes it.
    /// </summary>
    public static class UData
    {
        public static readonly UserInfoData UserInfo = new UserInfoData();

        public class UserInfoData
        {
            public int UserID { get { return Config.OperatorID; } }

            public string Avatar
            {
                get { return Config.Avatar; }
                set { Config.Avatar = value; }
            }
        }
    }
}
