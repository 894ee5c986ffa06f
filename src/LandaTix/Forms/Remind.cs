using System;
using System.Collections.Generic;

namespace LandaTix.Forms
{
    /// <summary>
    /// 访客提醒: the visitors being reminded of, each with the tip shown in its reminder window
    /// and the time the reminder ends. A reminder ends when the visitor's conversation is opened
    /// (DeleteAll) or its countdown runs out; its window then closes (RemindWindow).
    /// </summary>
    public static class Remind
    {
        private static readonly object _Lock = new object();

        //访客ID -> 提示文字，结束时间
        private static readonly Dictionary<string, Tuple<string, DateTime>> Items = new Dictionary<string, Tuple<string, DateTime>>();

        /// <summary>
        /// 新对话（来电）提醒: lasts until the conversation is opened.
        /// </summary>
        public static void InitPhoneComing(string visitorid, string tip)
        {
            Set(visitorid, tip, 0);
        }

        /// <summary>
        /// 对话提醒: lasts countdown seconds. times 0 gives no reminder, -1 no limit.
        /// </summary>
        public static void InitRemindAll(string visitorid, int times, int countdown)
        {
            if (times == 0) return;
            Set(visitorid, string.Empty, countdown);
        }

        /// <summary>
        /// 排队提醒: lasts countdown seconds.
        /// </summary>
        public static void InitWaitinChatRemind(string visitorid, string tip, int countdown)
        {
            Set(visitorid, tip, countdown);
        }

        /// <summary>
        /// 结束访客的提醒
        /// </summary>
        public static void DeleteAll(string visitorid)
        {
            if (string.IsNullOrEmpty(visitorid)) return;
            lock (_Lock)
            {
                Items.Remove(visitorid);
            }
        }

        /// <summary>
        /// The tip while the visitor is reminded of, null once the reminder has ended.
        /// </summary>
        public static string GetTip(string visitorid)
        {
            lock (_Lock)
            {
                Tuple<string, DateTime> item;
                if (visitorid == null || !Items.TryGetValue(visitorid, out item)) return null;
                if (item.Item2 <= DateTime.Now)
                {
                    Items.Remove(visitorid);
                    return null;
                }
                return item.Item1 ?? string.Empty;
            }
        }

        //countdown 不大于 0 时一直提醒到打开会话
        private static void Set(string visitorid, string tip, int countdown)
        {
            if (string.IsNullOrEmpty(visitorid)) return;
            lock (_Lock)
            {
                Items[visitorid] = Tuple.Create(tip, countdown > 0 ? DateTime.Now.AddSeconds(countdown) : DateTime.MaxValue);
            }
        }
    }
}
