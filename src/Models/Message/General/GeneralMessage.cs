namespace LandaTix.Code.Models.Message.General
{
    /// <summary>
    /// 通用消息基类
    /// </summary>
    public abstract class GeneralMessage
    {
        /// <summary>
        /// 访客ID
        /// </summary>
        public string visitorid { get; set; } = "";
        /// <summary>
        /// 会话ID
        /// </summary>
        public string sessionid { get; set; } = "";
    }
}
