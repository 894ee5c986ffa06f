namespace LandaTix.Code
{
    /// <summary>
    /// 用户中心: the account's open id there and its account state, read by applyOpen.
    /// </summary>
    public static class ConfigHelper
    {
        public static string UserCenterOpenID = string.Empty;
        public static AccountInfoItem AccountInfo = new AccountInfoItem();
    }

    /// <summary>
    /// 账号信息: IconState 4 means the head image has to be set again (applyOpen "/newMsgIndex" opens "/editicon").
    /// </summary>
    public class AccountInfoItem
    {
        public int IconState { get; set; }
    }
}
