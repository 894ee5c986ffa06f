using System.Collections.Generic;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code
{
    /// <summary>
    /// 本地用户信息: what the settings page's account and chat settings read of the logged-in user.
    /// </summary>
    public partial class Config
    {
        public static LocalUserInfoItem LocalUserInfo = new LocalUserInfoItem();

        public static GClientItem GClient = new GClientItem();

        /// <summary>
        /// 更新本地用户信息: the fields of the server's reply data laid over the user's.
        /// </summary>
        public static void EditLocalUserInfo(JObject json)
        {
            JToken data = json["data"] ?? json["Data"];
            if (data is JObject)
                JsonConvert.PopulateObject(data.ToString(), LocalUserInfo);
        }
    }

    public class LocalUserInfoItem
    {
        public string UserNo { get; set; } = string.Empty;
        public string NickName { get; set; } = string.Empty;
        public string ClientKey { get; set; } = string.Empty;
        /// <summary>到期时间|是否可用 (yyyy-MM-dd HH:mm:ss|true)</summary>
        public string UserNoExpire { get; set; } = string.Empty;
    }

    public class GClientItem
    {
        public string ChatFontColor { get; set; } = string.Empty;
        public Dictionary<EnumFunType, string> FunDictionary { get; } = new Dictionary<EnumFunType, string>();
    }

    /// <summary>
    /// 设置页面的设置项 (the page's JSON)
    /// </summary>
    public class JSettingsInfo
    {
        public string SaveChat { get; set; }
    }
}
