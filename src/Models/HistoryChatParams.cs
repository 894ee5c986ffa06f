namespace LandaTix.Code.Models
{
    /// <summary>
    /// 历史消息参数: what the page passes to historyChats / historyMessages.
    /// </summary>
    public class HistoryChatParams
    {
        public string visitorid { get; set; }   //访客ID
    }
}
