namespace LandaTix.Code.Models.Message.General
{
    /// <summary>
    /// 访客会话状态信息
    /// </summary>
    public class VisitorStatusMessage : GeneralMessage
    {
        /// <summary>
        /// 会话状态: 1: 保留 2：正在聊天 3：结束聊天
        /// </summary>
        public int status { get; set; } = 0;
        /// <summary>
        /// 当前坐席ID
        /// </summary>
        public int currentoperatorid { get; set; } = 0;
        /// <summary>
        /// 当前坐席组ID
        /// </summary>
        public int currentoperatorgid { get; set; } = 0;
        /// <summary>
        /// 最近一个坐席ID
        /// </summary>
        public int lastchatoid { get; set; } = 0;
        /// <summary>
        /// 最近一个坐席组ID
        /// </summary>
        public int lastchatgid { get; set; } = 0;
        /// <summary>
        /// 历史参与过的所有坐席id列表en: 1,2,3
        /// </summary>
        public string chatoperatorids { get; set; } = "";
        /// <summary>
        /// 被邀请过的坐席列表id : chatoperatorids
        /// </summary>
        public string inviteoperatorids { get; set; } = "";
        /// <summary>
        /// 构造方法
        /// </summary>
        public VisitorStatusMessage()
        {
        }
    }
}
