using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects
{
    /// <summary>
    /// What the settings page asks of the login bridge once the operator is logged in.
    /// </summary>
    public partial class JSLogin
    {
        internal JSLogin() : this(null)
        {
        }

        /// <summary>
        /// 修改昵称: the operator's name at the server and in the local user information.
        /// </summary>
        public void ModifyRTMName(string name)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/user/set_profile", new { friendlyname = name });
            JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
            if (jData != null && CheckData.Check_Int(jData["code"]) == 0)
                Config.LocalUserInfo.NickName = name;
        }

        /// <summary>
        /// 重新登录服务器: whether the server still takes this login (an authenticated request answered
        /// with ErrorCode 0).
        /// </summary>
        public EnumLoginResult LoginServer(string userNo, string nickName)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Api/WeChat/GetNotice", null);
            JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
            return jData != null && CheckData.Check_Int(jData["ErrorCode"]) == 0 ? EnumLoginResult.login_success : EnumLoginResult.login_fail;
        }
    }
}
