/*
 * Sends the visitor's past sessions from HistorySessionsLoader to the callback as {visitorid,
 * errno: 0, data: [...]}, sorted by createtime descending. Dates are written through
 * Consts.DateTimeConverter, as in the other loaders.
 */
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 加载历史会话列表: the visitor's past sessions, newest first.
    /// </summary>
    public class LoadHistoryListEvent
    {
        public void execute(string visitorid, IJavascriptCallback callback)
        {
            // An empty visitorid, or no usable callback, returns with no reply and no loading.
            if (string.IsNullOrEmpty(visitorid) || callback == null || !callback.CanExecute) return;

            try
            {
                // The sort is done here, so the list order does not depend on what Load returns.
                var sessions = HistorySessionsLoader.Load(visitorid).OrderByDescending(a => a.createtime).ToList();

                var result = new JObject();
                result.Add("visitorid", visitorid);
                result.Add("errno", 0);
                result.Add("data", JToken.FromObject(sessions));

                callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadHistoryListEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
