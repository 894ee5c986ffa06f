namespace LandaTix.Code.Models.Message.General
{
    /// <summary>
    /// 访客端会话 - 社交软件报文
    /// 
    /// 一次会话 涉及 访客端多个聊天框 客服端一个会话
    /// </summary>
    public class NewSessionMessage : GeneralMessage
    {
        /// <summary>
        /// 会话
        /// </summary>
        public SessionItem session { get; set; } = null;
        /// <summary>
        /// 构造方法
        /// </summary>
        public NewSessionMessage()
        {
        }
    }
}
