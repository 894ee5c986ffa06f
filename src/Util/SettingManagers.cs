/*
 * Each class is one settings page's link to the server, reached through its single shared
 * instance. Read methods return the server's data for a named setting through ServiceApi.Data.
 * Write methods pass the page's JSON text unchanged to ServiceApi.Post, with the setting name and
 * an action word (add, edit, delete, save, opt), and return the server's reply as text.
 * ServerActions instead posts straight to the evaluation-settings address, and DynamicJson turns
 * JSON text into a JToken.
 */
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Util
{
    /// <summary>
    /// 对接APP设置: the account's API apps (appid/secret), the pre-chat tags and the blocked objects.
    /// </summary>
    public class SettingAppAccess
    {
        /// <summary>
        /// Created once, when the class is first used; Instance() returns this same object on every
        /// call, so all callers share it.
        /// </summary>
        private static readonly SettingAppAccess instance = new SettingAppAccess();

        public static SettingAppAccess Instance() { return instance; }

        public JToken getAppinfos() { return ServiceApi.Data("appaccess"); }

        public JToken getPreTags() { return ServiceApi.Data("pretag"); }

        public JToken getBlackObjects() { return ServiceApi.Data("blackobject"); }

        /// <summary>
        /// The page builds the JSON for the new app and reads the reply text itself; nothing here
        /// checks or changes either.
        /// </summary>
        public string addAppInfo(string param) { return ServiceApi.Post("appaccess", "add", param); }

        public string editAppInfo(string param) { return ServiceApi.Post("appaccess", "edit", param); }

        public string deleteAppInfo(string param) { return ServiceApi.Post("appaccess", "delete", param); }
    }

    /// <summary>
    /// IP白名单: the API apps' allowed addresses.
    /// </summary>
    public class SettingWhiteList
    {
        private static readonly SettingWhiteList instance = new SettingWhiteList();

        public static SettingWhiteList getInstance() { return instance; }

        /// <summary>
        /// All IP whitelist changes go through the one "save" action on "whiteip"; there are no
        /// separate add or delete calls.
        /// </summary>
        public string settingWhiteIp(string json) { return ServiceApi.Post("whiteip", "save", json); }
    }

    /// <summary>
    /// 百度BCP链接: the keys and the BCP link addresses.
    /// </summary>
    public class BCP
    {
        private static readonly BCP instance = new BCP();

        public static BCP Instance() { return instance; }

        /// <summary>
        /// Keys and links are read under separate names, "bcpkey" and "bcp", but every write below
        /// goes to "bcp".
        /// </summary>
        public JToken getKeys() { return ServiceApi.Data("bcpkey"); }

        public JToken getBCPs() { return ServiceApi.Data("bcp"); }

        public string addBcpInfo(string param) { return ServiceApi.Post("bcp", "add", param); }

        public string editBcpInfo(string param) { return ServiceApi.Post("bcp", "edit", param); }

        public string deleteBcpInfo(string param) { return ServiceApi.Post("bcp", "delete", param); }
    }

    /// <summary>
    /// 服务端动作: the evaluation settings ({code, data: {isEnable, inviteType, messageContent}}).
    /// </summary>
    public class ServerActions
    {
        private static readonly ServerActions instance = new ServerActions();

        public static ServerActions getInstance() { return instance; }

        public HttpResult initEvaluationSetting()
        {
            // The body is null and the path is appended directly to Config.ServerURL. Unlike the
            // other classes, this returns the whole HttpResult, so the caller checks its code and
            // reads data.
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/cmdServiceSettings/evaluation/get", null);
        }
    }

    /// <summary>
    /// JSON 文本转成对象.
    /// </summary>
    public static class DynamicJson
    {
        /// <summary>
        /// The result is a JToken typed as object, so callers cast it or use it dynamically; text
        /// that is not JSON makes JToken.Parse throw.
        /// </summary>
        public static object Parse(string json) { return JToken.Parse(json); }
    }

    /// <summary>
    /// 访问轨迹设置: the blocked IC, name and SIP lists, the track states, the data-access secret.
    /// </summary>
    public class SettingInfoAccess
    {
        private static readonly SettingInfoAccess instance = new SettingInfoAccess();

        public static SettingInfoAccess Instance() { return instance; }

        public JToken getBlackIC() { return ServiceApi.Data("blackic"); }

        public JToken getBlackName() { return ServiceApi.Data("blackname"); }

        public JToken getBlackSIP() { return ServiceApi.Data("blacksip"); }

        public JToken getStateInfo() { return ServiceApi.Data("stateinfo"); }

        /// <summary>
        /// Writes under "blackic", the same name getBlackIC reads.
        /// </summary>
        public string settingICLogFrequency(string jsarray) { return ServiceApi.Post("blackic", "save", jsarray); }

        public string settingStateSettings(string jsarray) { return ServiceApi.Post("stateinfo", "save", jsarray); }

        /// <summary>
        /// The secret is only written here; this class has no method that reads it.
        /// </summary>
        public string settingDasecret(string json) { return ServiceApi.Post("dasecret", "save", json); }
    }

    /// <summary>
    /// 提示消息: the prompt codes the account carries.
    /// </summary>
    public class HPClient
    {
        private static readonly HPClient instance = new HPClient();

        public static HPClient getInstance() { return instance; }

        public JToken getPromptCarryCodes() { return ServiceApi.Data("promptcode"); }
    }

    /// <summary>
    /// 访客黑名单.
    /// </summary>
    public class SettingBlackList
    {
        private static readonly SettingBlackList instance = new SettingBlackList();

        public static SettingBlackList Instance() { return instance; }

        /// <summary>
        /// This class only adds and deletes entries; the list is not read here.
        /// </summary>
        public string addBlackList(string param) { return ServiceApi.Post("blacklist", "add", param); }

        public string delBlackList(string param) { return ServiceApi.Post("blacklist", "delete", param); }
    }

    /// <summary>
    /// IP黑名单: the page's JSON names the operation (op: add, edit, del).
    /// </summary>
    public class SettingIPBlackList
    {
        private static readonly SettingIPBlackList instance = new SettingIPBlackList();

        public static SettingIPBlackList Instance() { return instance; }

        /// <summary>
        /// Add, edit and delete all use the one "opt" action; the op field inside param decides
        /// which one the server performs.
        /// </summary>
        public string optIpMessage(string param) { return ServiceApi.Post("ipblack", "opt", param); }
    }
}
