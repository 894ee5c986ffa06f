/*
 * Fetches one past chat session by visitor and session id and returns it as {visitorid, sessionid,
 * errno, data}. The history cache in SessionCacheManager is tried first. On a miss,
 * SynchCommonData.SynchHistorySession is called and the cache is read once more, so the sync has
 * to store its result there for the second read to find it.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 加载会话信息: one past session of the visitor, from the history cache or else from the server.
    /// </summary>
    public class LoadSessionInfoEvent
    {
        public void execute(string visitorid, string sessionid, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            try
            {
                //缓存
                ChatSessionItem session = SessionCacheManager.GetHistorySession(visitorid, sessionid);
                if (session == null)
                {
                    //网络同步
                    SynchCommonData.SynchHistorySession(visitorid, sessionid);
                    session = SessionCacheManager.GetHistorySession(visitorid, sessionid);
                }

                var result = new JObject();
                result.Add("visitorid", visitorid);
                result.Add("sessionid", sessionid);
                // errno 1 with null data means the session was found neither in the cache nor
                // after the sync.
                result.Add("errno", session == null ? 1 : 0);
                result.Add("data", session == null ? null : JToken.FromObject(session));

                callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadSessionInfoEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
