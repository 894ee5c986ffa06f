namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 聊天消息基类
    /// </summary>
    public class ChatMessage
    {
        /// <summary>
        /// 访客ID
        /// </summary>
        public string visitorid { get; set; } = "";
        /// <summary>
        /// 会话ID
        /// </summary>
        public string sessionid { get; set; } = "";
        /// <summary>
        /// 消息类型
        /// </summary>
        public int contenttype { get; set; } = 0;
        /// <summary>
        /// 消息发送者
        /// </summary>
        public string sender { get; set; } = "";
        /// <summary>
        /// 消息接受者
        /// </summary>
        public string receiver { get; set; } = "";

        /// <summary>
        /// 构造方法
        /// </summary>
        public ChatMessage()
        {
        }
    }
}
