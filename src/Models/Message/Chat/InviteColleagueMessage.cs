namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 邀请同事消息
    /// </summary>
	public class InviteColleagueMessage: ChatMessage
	{
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }
	}
}
