namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 限额告警消息
    /// </summary>
    public class QuotaUsedUpMessage : ChatMessage
    {
        /// <summary>
        /// 场景类型: 1 访客群发限额用完
        /// </summary>
        public int kind { get; set; } = 0;
        /// <summary>
        /// 构造方法
        /// </summary>
        public QuotaUsedUpMessage()
        {
        }
    }
}
