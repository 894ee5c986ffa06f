/*
 * Field names used in server requests and replies, plus script pieces the pages run: an alert, a
 * loading call and a fast-reply-group message.
 */
namespace LandaTix.Code.Common
{
    /// <summary>
    /// 请求与回复中的字段名
    /// </summary>
    public static class Field
    {
        public const string data = "data";
        public const string key = "key";
        public const string page = "page";
        public const string size = "size";
        public const string error_code = "error_code";
        public const string user_jid = "user_jid";
    }

    /// <summary>
    /// 页面提示脚本
    /// </summary>
    public static class Tip
    {
        public const string m_Error_code = "code";
        public const string data = "data";
        public const string queryFastReplyGroupUrl = "/FastReplyGroup/QueryFastReplyGroupItems";
        public const string addFastReplyGroupUrl = "/FastReplyGroup/AddFastReplyGroupItem";
        /// <summary>
        /// Opens a layer.msg call, and the text goes between this and jsMessageEnd. So
        /// fastReplyGroupItemNotFound + text + jsMessageEnd gives one complete statement.
        /// </summary>
        public const string fastReplyGroupItemNotFound = "layer.msg('快捷回复分组";
        public const string jsMessageEnd = "');";
        public const string fastReplyGroupItemErrorCatch = "getFastReplyGroupItems";
        public const string queryFastReplyGroupErrorCatch = "queryFastReplyGroupItems";
        public const string addFastReplyGroupErrorCatch = "addFastreplyGroupItem";

        public static string alert(string text)
        {
            // The text is written as a JSON string, so quotes and line breaks in it come out
            // escaped.
            return "alert(" + Newtonsoft.Json.JsonConvert.SerializeObject(text) + ");";
        }

        public static string show_loading(string data)
        {
            // data goes in as it is, so it must already be a valid script expression.
            return "show_loading(" + data + ");";
        }
    }
}
