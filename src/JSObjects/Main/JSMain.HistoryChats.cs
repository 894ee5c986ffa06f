/*
 * Two JavaScript-callable methods return a visitor's chat history to the page as JSON through a
 * CefSharp callback. Each reads the visitor's sessions from SessionCacheManager; when that returns
 * null, it caches an empty list, syncs sessions from the network, syncs messages (and, in
 * historyChats, tracks) only if the session sync succeeded, and then reads the cache again.
 * Sessions are sorted by creation time and paired with their cached messages (and tracks). The
 * result carries visitorid, errno 0 and data. Exceptions are only logged, so the callback gets no
 * reply in that case.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace LandaTix.Code.JSObjects.Main
{
    partial class JSMain
    {
        #region 同步历史消息

        /// <summary>
        /// 历史消息列表
        /// </summary>
        public void historyChats(IJavascriptCallback callback, HistoryChatParams historyParams)
        {
            string visitorid = historyParams.visitorid;
            // An empty visitorid returns before the callback runs, so the page receives no
            // response at all.
            if (string.IsNullOrEmpty(visitorid)) return;

            try
            {
                var result = new Newtonsoft.Json.Linq.JObject();
                result.Add("visitorid", visitorid);
                result.Add("errno", 0);

                //缓存
                var sessions = SessionCacheManager.GetHistorySessions(visitorid);
                // Only null triggers a sync. The empty list cached below is not null, so later
                // calls that get it back skip the network step even if nothing was found.
                if (sessions == null)
                {
                    //初始化
                    SessionCacheManager.CacheHistorySessions(visitorid, new List<ChatSessionItem>(), 1);

                    //网络同步
                    if (SynchCommonData.SynchHistorySessions(visitorid))
                    {
                        // Messages and tracks are fetched only after a successful session sync,
                        // since they are looked up per session.
                        SynchCommonData.SynchHistoryMessages(visitorid);
                        SynchCommonData.SynchHistoryTracks(visitorid);
                    }

                    //重新更新缓存
                    sessions = SessionCacheManager.GetHistorySessions(visitorid);
                }

                List<HistoryChatItem> datalist = new List<HistoryChatItem>();
                // With no sessions, data is serialized as an empty array and errno stays 0.
                if (sessions != null && sessions.Count > 0)
                {
                    // Ascending order, so a session created at 09:30 is listed before one created
                    // at 10:05; messages and tracks below are ordered the same way.
                    var sessionList = sessions.OrderBy(a => a.createtime).ToList();

                    foreach (var session in sessionList)
                    {
                        var historyItem = new HistoryChatItem();

                        historyItem.session = session;

                        var messageList = MessageCacheManager.GetHistoryChatMessages(visitorid, session.sessionid);
                        // With no cached messages, the messages field is left at whatever
                        // HistoryChatItem defaults it to.
                        if (messageList != null && messageList.Count > 0)
                        {
                            historyItem.messages = messageList.OrderBy(a => a.createtime).ToList();
                        }

                        var trackList = MessageCacheManager.GetHistoryTrackMessages(visitorid, session.sessionid);
                        if (trackList != null && trackList.Count > 0)
                        {
                            historyItem.tracks = trackList.OrderBy(a => a.createtime).ToList();
                        }

                        datalist.Add(historyItem);
                    }
                }

                //返回
                result.Add("data", Newtonsoft.Json.Linq.JToken.FromObject(datalist));

                // ExecuteAsync is marshalled through the parent form so it runs on that form's UI
                // thread when called from another thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Consts.DateTimeConverter controls how the createtime values appear in the
                    // JSON the page parses.
                    callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter));
                });

            }
            catch (Exception ex)
            {
                // Any failure in the cache, sync or serialization steps ends here without calling
                // the callback.
                LogHelper.Log("JSMain -> historyChats 報錯： " + ex.ToString());
            }
        }

        /// <summary>
        /// 历史只显示消息列表
        /// </summary>
        public void historyMessages(IJavascriptCallback callback, HistoryChatParams historyParams)
        {
            string visitorid = historyParams.visitorid;
            // Same early return as historyChats; the page gets no response for an empty visitorid.
            if (string.IsNullOrEmpty(visitorid)) return;

            try
            {
                var result = new Newtonsoft.Json.Linq.JObject();
                result.Add("visitorid", visitorid);
                result.Add("errno", 0);

                //缓存
                var sessions = SessionCacheManager.GetHistorySessions(visitorid);
                // Same cache-miss handling as historyChats, but tracks are never synced or
                // returned here.
                if (sessions == null)
                {
                    //初始化
                    SessionCacheManager.CacheHistorySessions(visitorid, new List<ChatSessionItem>(), 1);

                    //网络同步
                    if (SynchCommonData.SynchHistorySessions(visitorid))
                    {
                        SynchCommonData.SynchHistoryMessages(visitorid);
                    }

                    //重新更新缓存
                    sessions = SessionCacheManager.GetHistorySessions(visitorid);
                }

                List<HistoryChatItem> datalist = new List<HistoryChatItem>();
                if (sessions != null && sessions.Count > 0)
                {
                    var sessionList = sessions.OrderBy(a => a.createtime).ToList();

                    foreach (var session in sessionList)
                    {
                        var historyItem = new HistoryChatItem();

                        historyItem.session = session;

                        var messageList = MessageCacheManager.GetHistoryChatMessages(visitorid, session.sessionid);
                        if (messageList != null && messageList.Count > 0)
                        {
                            historyItem.messages = messageList.OrderBy(a => a.createtime).ToList();
                        }

                        // Sessions without messages are still included, so the page can list empty
                        // sessions.
                        datalist.Add(historyItem);
                    }
                }

                //返回
                result.Add("data", Newtonsoft.Json.Linq.JToken.FromObject(datalist));

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.None, Consts.DateTimeConverter));
                });

            }
            catch (Exception ex)
            {
                // As in historyChats, the callback is skipped when an exception occurs.
                LogHelper.Log("JSMain -> historyMessages 報錯： " + ex.ToString());
            }
        }

        #endregion
    }
}
