namespace LandaTix.Code.Models.Message.Chat
{ 
	/// <summary>
	/// 图文链接消息
	/// </summary>
	public class ImgTxtLinkMessage: ChatMessage
	{
        /// <summary>
        /// 链接URL
        /// </summary>
        public string linkurl { get; set; }
        /// <summary>
        /// 图片URL
        /// </summary>
        public string imgurl { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// 是否中断过
        /// </summary>
        public int interrupt { get; set; }
    }
}
