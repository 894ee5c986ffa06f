/*
 * Chat request field names and failure-message prefixes; as const strings, their values are copied
 * into each caller when it compiles.
 */
namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 会话字段名和提示
    /// </summary>
    public static class ChatColligate
    {
        public const string VISITORID = "visitorid";
        public const string OPID = "opid";
        public const string TARGETID = "targetid";
        public const string REMARK = "remark";
        public const string LINETYPEID = "linetypeid";
        public const string SEND_PICTURE_FAILURE_TIP = "发送图片失败:";
        public const string GET_CHAT_ASSESSMENT_TIP = "获取会话评价信息失败:";
    }
}
