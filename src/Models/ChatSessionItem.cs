namespace LandaTix.Code.Models
{
    /// <summary>
    /// 历史会话: one past conversation of a visitor.
    /// </summary>
    public class ChatSessionItem
    {
        public string visitorid { get; set; }   //访客ID
        public string sessionid { get; set; }   //会话ID
        public System.DateTime createtime { get; set; } //会话时间
        public int evaluateid { get; set; }     //评价ID
        public string evaluateremark { get; set; } //评价备注
    }
}
