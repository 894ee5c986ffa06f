namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 图片消息
    /// </summary>
	public class ImageMessage : ChatMessage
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
        /// 是否中断过
        /// </summary>
        public int interrupt { get; set; }

        /// <summary>
        /// 图片URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 图片缩略URL
        /// </summary>
        public string thumburl { get; set; }

        /// <summary>
        /// 字节长度
        /// </summary>
        public int length { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int isnote { get; set; }
	}
}
