using System.Collections.Generic;
namespace LandaTix.Code.Models.Message.Chat
{ 
	/// <summary>
	/// 文字列表消息
	/// </summary>
	public class TextListMessage: ChatMessage
	{
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 列表
        /// </summary>
        public List<string> list { get; set; }



	}
}
