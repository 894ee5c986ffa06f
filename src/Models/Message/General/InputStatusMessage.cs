namespace LandaTix.Code.Models.Message.General
{
    /// <summary>
    /// 访客会话输入状态消息
    /// </summary>
    public class InputStatusMessage : GeneralMessage
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public InputStatusMessage()
        {
        }

        /// <summary>
        /// 聊天框id
        /// </summary>
        public int chatoid { get; set; } = 0;
        /// <summary>
        /// 输入中的内容
        /// </summary>
        public string content { get; set; } = "";
    }
}
