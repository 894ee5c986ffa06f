using LandaTix.Code.Models;
using System.Collections.Generic;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 历史会话: the visitor's past sessions from the cache; the first time they are fetched from the
    /// server, and an empty history is cached as empty so it is not fetched again and again.
    /// </summary>
    internal static class HistorySessionsLoader
    {
        public static List<ChatSessionItem> Load(string visitorid)
        {
            //缓存
            var sessions = SessionCacheManager.GetHistorySessions(visitorid);
            if (sessions == null)
            {
                //初始化
                SessionCacheManager.CacheHistorySessions(visitorid, new List<ChatSessionItem>(), 1);

                //网络同步
                SynchCommonData.SynchHistorySessions(visitorid);

                //重新更新缓存
                sessions = SessionCacheManager.GetHistorySessions(visitorid);
            }
            return sessions ?? new List<ChatSessionItem>();
        }
    }
}
