namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 消息类型 - 关闭聊天
    /// </summary>
    public class CloseChatMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public CloseChatMessage()
        {
        }
    }
}
