namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 文件消息
    /// </summary>
	public class FileMessage: ChatMessage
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
        /// 文件URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 保存后的文件
        /// </summary>
        public string savename { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int length { get; set; }
	}
}
