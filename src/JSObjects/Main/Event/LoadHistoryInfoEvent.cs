/*
 * Builds the visitor detail data. It takes the live SessionItem from SessionCacheManager and the
 * visitor's past sessions from HistorySessionsLoader, and from those a count and the newest
 * session. Everything goes to the callback as one JSON object. Errors are logged and leave the
 * callback uncalled.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 加载访客详情信息: the visitor's session item (who he is, where he came from), how many past
    /// sessions he has and the latest one.
    /// </summary>
    public class LoadHistoryInfoEvent
    {
        public void execute(string visitorid, IJavascriptCallback callback)
        {
            // An empty visitorid returns at once with no reply, unlike the CRM and session
            // loaders.
            if (string.IsNullOrEmpty(visitorid) || callback == null || !callback.CanExecute) return;

            try
            {
                //访客信息
                SessionItem visitor = SessionCacheManager.GetSessionItem(visitorid);

                //历史会话
                var sessions = HistorySessionsLoader.Load(visitorid);

                var result = new JObject();
                result.Add("visitorid", visitorid);
                // errno is always 0 here. A missing visitor shows as "visitor": null instead.
                result.Add("errno", 0);
                result.Add("visitor", visitor == null ? null : JToken.FromObject(visitor));
                result.Add("sessioncount", sessions.Count);
                // Newest means the largest createtime: sessions created at 09:00 and 14:00 give
                // the 14:00 one. With no sessions this is null and sessioncount is 0.
                result.Add("lastsession", sessions.Count == 0 ? null : JToken.FromObject(sessions.OrderByDescending(a => a.createtime).First()));

                callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadHistoryInfoEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
