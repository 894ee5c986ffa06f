/*
 * Collects constant keys, paths and page-script templates for the service settings, the blacklist
 * page and quick replies.
 */
namespace LandaTix.Code
{
    /// <summary>
    /// 回复与请求中的键名 (the settings window's service configuration), by the names each piece uses.
    /// </summary>
    public static class JsonKey
    {
        public const string clientType = "clientType";
        public const string sign = "sign";
        public const string appId = "appId";
        public const string type = "type";
        public const string operatorId = "operatorId";
        public const string content = "content";
        public const string code = "code";
    }

    public static class KeyWords
    {
        /// <summary>
        /// This error-code key, JsonKey.code and ErrorCode._Code all hold "code", so any of them
        /// reads the same field of a reply.
        /// </summary>
        public const string REQUESTKEY_ERRORCODE = "code";
        public const string REQUESTKEY_DATA = "data";
    }

    /// <summary>
    /// 快捷回复的接口
    /// </summary>
    public static class ServerInterface
    {
        public const string URL_FASTREPLYADD = "/FastReply/AddFastReplyItem";
        public const string URL_FASTRPLYSYNCMOBILE = "/FastReply/SyncToMobile";
    }

    public static class ErrorCode
    {
        public const string _Code = "code";
    }

    public static class SystemModel
    {
        public const string _Exception = "黑名单请求异常：";
    }

    /// <summary>
    /// 黑名单页面的脚本 ({0}: 是否成功)
    /// </summary>
    public static class SettingCode
    {
        /// <summary>
        /// Filled with string.Format; for example, {0} as true gives removeBlackResult(true);.
        /// </summary>
        public const string JSCode_RemoveBlack = "removeBlackResult({0});";
        public const string JSCode_AddBlack = "addBlackResult({0});";
    }
}
