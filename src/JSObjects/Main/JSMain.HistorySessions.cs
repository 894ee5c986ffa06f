/*
 * Exposes two browser-callable methods that each do their work on a thread-pool task and send a
 * JSON result back to page script through the callback, invoked via parentForm's UI thread.
 * ChangeState posts a visitor session's online or offline state to the server and reports the
 * state that holds afterward. LoadHistorySessions chooses the next history session from the
 * visitor's cached id list, syncing the cache on first use, and returns that session's messages in
 * creation-time order. An exception inside either task is logged and no callback is made.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /*方法的参数默认首字母小写，经过处理自动变小写*/
    public partial class JSMain
    {
        #region 方法

        /// <summary>
        /// 修改状态 0 离线  1 在线
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void ChangeState(string json, IJavascriptCallback callback)
        {
            // Runs off the calling thread; each early return below ends the task without invoking
            // the callback, so script gets no reply for bad input or an unknown session.
            Task.Run(() =>
            {
                try
                {
                    SessionItem session = null;
                    string visitorid = null, openid = null;
                    int state = -1;
                    JObject result = null;
                    HttpResult httpResult = null;
                    EnumErrorCode errors;

                    JObject param = JsonConvert.DeserializeObject<JObject>(json);
                    if (param == null)
                    {
                        return;
                    }

                    visitorid = CheckData.Check_String(param["visitorid"]);
                    if (string.IsNullOrEmpty(visitorid))
                    {
                        return;
                    }

                    // The cast throws when "state" is missing or not numeric, and the catch logs
                    // it; any value other than 0 goes to the online endpoint.
                    state = (int)param["state"];
                    session = SessionCacheManager.GetSessionItem(visitorid);
                    if (session == null)
                    {
                        return;
                    }

                    // Falls back to unionid when the session has no openid.
                    openid = string.IsNullOrEmpty(session.openid) ? session.unionid : session.openid;
                    string url = Config.ServerURL + "/api/session/" + (state == 0 ? "offline" : "online");
                    httpResult = HttpModule.HttpPost_WithAuth(url, new { oido = session.oido, visitorid = visitorid, openid = openid });

                    result = null;
                    // Starts as error so a non-OK status, or a body that is not a JSON object,
                    // counts as failure.
                    errors = EnumErrorCode.error;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (result != null)
                        {
                            errors = (EnumErrorCode)(int)result["code"];
                        }
                    }

                    if (errors == EnumErrorCode.success)
                    {
                        // Only a success code updates the cached session's state.
                        session.state = state;
                    }
                    else
                    {
                        // On failure the reply carries the opposite of the request: requesting 0
                        // reports 1, and any other request reports 0.
                        state = state == 0 ? 1 : 0;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        JObject data = new JObject();
                        data.Add("visitorid", visitorid);
                        data.Add("state", state);
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ChangeState()" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 加载历史会话列表
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="sid"></param>
        /// <param name="callback"></param>
        public void LoadHistorySessions(string visitorid, string sid, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    List<string> visitoridList = null;
                    List<ChatMessageItem> messageList = null;
                    int sessionStartIndex = 0;
                    bool isSynch = false;

                    if (string.IsNullOrEmpty(visitorid))
                    {
                        return;
                    }

                    // A null list means no history is cached for this visitor yet, which triggers
                    // the sync below.
                    visitoridList = SessionCacheManager.GetHistorySessionIds(visitorid);
                    if (visitoridList == null)
                    {
                        // An empty entry is cached before the sync; messages are synced only when
                        // the session sync returns true, and the ids are then read again.
                        SessionCacheManager.CacheHistorySessions(visitorid, new List<ChatSessionItem>(), 1);
                        if (SynchCommonData.SynchHistorySessions(visitorid))
                        {
                            SynchCommonData.SynchHistoryMessages(visitorid);
                        }
                        visitoridList = SessionCacheManager.GetHistorySessionIds(visitorid);
                    }

                    // The sid picks the page: empty or unknown starts at the first id, a known one
                    // advances to the next id, and an empty list or the last id gives isSynch 0
                    // with no messages. With ids [a,b,c], sid b gives index 1 and loads c; sid c
                    // gives index 2, which is at least 3-1, so nothing loads.
                    isSynch = true;
                    if (visitoridList == null || visitoridList.Count == 0)
                    {
                        isSynch = false;
                    }
                    else if (string.IsNullOrEmpty(sid) || !visitoridList.Contains(sid))
                    {
                        sid = visitoridList[0];
                    }
                    else
                    {
                        sessionStartIndex = visitoridList.IndexOf(sid);
                        if (sessionStartIndex >= visitoridList.Count - 1)
                        {
                            isSynch = false;
                        }
                        else
                        {
                            sid = visitoridList[sessionStartIndex + 1];
                        }
                    }

                    if (isSynch)
                    {
                        messageList = MessageCacheManager.GetHistoryChatMessages(visitorid, sid);
                        if (messageList != null)
                        {
                            // Sorts ascending by createtime so the reply lists the oldest message
                            // first.
                            messageList = messageList.OrderBy(m => m.createtime).ToList();
                        }
                    }

                    JObject data = new JObject();
                    data.Add("visitorid", visitorid);
                    // Holds the chosen session id, or the caller's sid unchanged when isSynch is
                    // 0.
                    data.Add("haveVisitorid", sid);
                    data.Add("isSynch", isSynch ? 1 : 0);
                    // The list is null when no session was chosen or the cache returned no
                    // messages.
                    data.Add("list", messageList == null ? null : JToken.FromObject(messageList));

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so script waits without a reply.
                    LogHelper.Log("LoadHistorySessions()" + ex.ToString());
                }
            });
        }

        #endregion
    }
}
