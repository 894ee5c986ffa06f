namespace LandaTix.Code.Models.Message.Chat
{ 
	/// <summary>
	/// 邀请分数消息
	/// </summary>
	public class InviteScoreMessage: ChatMessage
	{
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string avatar { get; set; }
	}
}
