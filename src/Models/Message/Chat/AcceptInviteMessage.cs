namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 消息类型 - 接受客服端邀请
    /// </summary>
    public class AcceptInviteMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public AcceptInviteMessage()
        {
           
        }
    }
}
