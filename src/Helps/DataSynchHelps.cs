/*
 * Builds the sync sets from the session cache alone, with no server call; a null session list is
 * treated as empty.
 */
using System.Collections.Generic;
using System.Linq;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;

namespace LandaTix.Code.Helps
{
    /// <summary>
    /// 数据同步帮助
    /// </summary>
    public static class DataSynchHelps
    {
        /// <summary>
        /// 完整的会话集，从缓存取：正在对话或排队的访客（chatset），缓存里其余的访客（recentchatset，最近会话），
        /// 以及已收到的最大聊天消息序列号
        /// </summary>
        public static void GetCompleteChatSet(out List<string> chatset, out long maxcseqid, out List<string> recentchatset)
        {
            List<SessionItem> sessions = SessionCacheManager.GetSessionList() ?? new List<SessionItem>();
            chatset = sessions.Where(s => s.status == (int)EnumVisitorStatus.chat || s.status == (int)EnumVisitorStatus.wait).Select(s => s.visitorid).ToList();
            // Except also removes duplicate ids, so each visitor appears once in the recent set.
            recentchatset = sessions.Select(s => s.visitorid).Except(chatset).ToList();
            // The sequence number comes from AppGlobal, not from the sessions.
            maxcseqid = AppGlobal.MaxCSeqId;
        }
    }
}
