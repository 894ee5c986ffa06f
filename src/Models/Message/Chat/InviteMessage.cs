namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 邀请消息
    /// </summary>
    public class InviteMessage : ChatMessage
    {
        /// <summary>
        /// 邀请人昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 邀请人头像
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// 邀请次数
        /// </summary>
        public int invitetimes { get; set; }
    }
}
