namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 访客端消息类型 - 用户文本消息
    /// </summary>
    public class DirectMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public DirectMessage()
        {
        }
    }
}
