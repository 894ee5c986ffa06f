namespace LandaTix.Code.Models.Message.Chat
{ 
	/// <summary>
	/// 拒绝聊天消息
	/// </summary>
	public class RefuseChatMessage: ChatMessage
	{
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

    }
}
