namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 客服接受访客消息
    /// </summary>
    public class AcceptMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 坐席信息
        /// </summary>
        public object operatorinfo { get; set; } = null;
        /// <summary>
        /// 构造方法
        /// </summary>
        public AcceptMessage()
        {
        }
    }
}
