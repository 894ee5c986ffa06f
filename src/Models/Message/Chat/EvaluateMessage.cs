namespace LandaTix.Code.Models.Message.Chat
{
    /// <summary>
    /// 评价消息
    /// </summary>
    public class EvaluateMessage : ChatMessage
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; } = "";
        /// <summary>
        /// 评价ID
        /// </summary>
        public int evaluateid { get; set; } = 0;
        /// <summary>
        /// 评价备注
        /// </summary>
        public string evaluateremark { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public EvaluateMessage()
        {
        }
    }
}
