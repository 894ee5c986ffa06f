namespace LandaTix.Code.Models.Message.Chat
{ 
	/// <summary>
	/// 开场白消息
	/// </summary>
	public class PrologueMessage: ChatMessage
	{
        /// <summary>
        /// 文本内容
        /// </summary>
        public string content { get; set; }
	}
}
