namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 撤销对客服端邀请消息
    /// </summary>
    public class CancelInviteMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public CancelInviteMessage()
        {
           
        }
    }
}
