using System.Collections.Generic;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人会话记录
    /// </summary>
    public class CopyStandardQuestionManager
    {
        /// <summary>
        /// 一次会话: who joined it and when, and what was said
        /// </summary>
        public class SessionData
        {
            public string AccountName { get; set; }

            public string JoinInName { get; set; }

            public string JoinInTime { get; set; }

            public List<SessionItem> SessionItemList { get; set; } = new List<SessionItem>();
        }

        /// <summary>
        /// 一条消息
        /// </summary>
        public class SessionItem
        {
            public string CreateTime { get; set; }

            public string NickName { get; set; }

            public string Content { get; set; }

            public bool IsRobot { get; set; }
        }
    }
}
