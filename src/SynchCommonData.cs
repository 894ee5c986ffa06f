/*
 * Pulls shared and per-visitor data from the server with authenticated HTTP POSTs and loads it
 * into the client caches. Each fetch method builds a URL under Config.ServerURL, posts a body,
 * parses the reply as a JObject and treats an ErrorCode equal to EnumErrorCode.success as success.
 * It then reads its fields from under "Data", and on any failure it logs and returns false, null
 * or zeros rather than throwing. StartSyn and StartSynClientData run startup chains of these calls
 * on a thread-pool task. The static Stop flag, set by StopSyn and cleared by StartSyn, is checked
 * between steps and before each message page.
 */
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace LandaTix.Code
{
    /// <summary>
    /// Holds no instance state: every field and method is static, so all callers share the one Stop
    /// flag.
    /// </summary>
    public class SynchCommonData
    {
        /// <summary>
        /// Written by StopSyn (true) and StartSyn (false). It is read only at one check inside
        /// StartSyn's task and before each page in StartSynClientData's loop, so a request already
        /// in flight always finishes before a stop takes effect.
        /// </summary>
        private static bool Stop = false;
        /// <summary>
        /// 开始同步公共数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartSyn()
        {
            // Clearing the flag first keeps an earlier StopSyn from cancelling this run. Because
            // the flag is shared, it also clears a stop aimed at a StartSynClientData loop that is
            // still running.
            Stop = false;

            if (1 == 1)
            {
                // The order is fixed: fast replies, then dictionaries, then the notice. Each
                // result is handed to its AppGlobal callback before the next request starts.
                Action action = () =>
                {
                    try
                    {
                        // SynchFastreply reports failure as false instead of throwing, so
                        // FastReplyCompleted is called on failure as well, with false.
                        var fastreply = SynchCommonData.SynchFastreply();
                        AppGlobal.FastReplyCompleted(fastreply);

                        // This is the only stop check in the chain. A StopSyn that arrives after
                        // it still lets the dictionary and notice requests run.
                        if (Stop)
                        {
                            return;
                        }

                        //字典表
                        var dictsuccess = SynchCommonData.SynchDicts();
                        // Receives true even when the server sent no Dicts array, since SynchDicts
                        // counts any successful ErrorCode as success.
                        AppGlobal.DictsCompleted(dictsuccess);

                        // SyncNotice returns null for every kind of failure. In that case
                        // NoticeSyncCompleted is skipped rather than told about the failure.
                        JObject data = SynchCommonData.SyncNotice();
                        if (data != null)
                        {
                            AppGlobal.NoticeSyncCompleted(data);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches what escapes the steps or the AppGlobal callbacks. The steps
                        // after the one that threw are skipped and the error is only logged.
                        LogHelper.Log("同步公共数据异常" + ex.ToString());
                    }
                };

                // Fire-and-forget: StartSyn returns at once and hands back no task, so callers
                // learn of completion only through the AppGlobal callbacks.
                Task.Run(action);
            }
        }

        /// <summary>
        /// 同步客户端数据: the conversations open at login and the recent ones go into the session
        /// cache, then their messages up to maxcseqid into the message cache, page by page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartSynClientData(List<string> chatset, List<string> recentchatset, long maxcseqid)
        {
            // Runs on a pool task and returns no handle. Sessions are cached before any messages,
            // and exceptions end the whole run with a log line.
            Task.Run(() =>
            {
                try
                {
                    // A null or empty set skips its request entirely.
                    if (chatset != null && chatset.Count > 0)
                    {
                        // SynchSessions returns null both on failure and when the server reports a
                        // TotalCount of 0, which is why the result is null-checked before caching.
                        var sessions = SynchSessions(chatset.ToArray());
                        if (sessions != null)
                            sessions.ForEach(a => SessionCacheManager.AddSessionItem(a));
                    }
                    if (recentchatset != null && recentchatset.Count > 0)
                    {
                        // Recent sessions go through the same AddSessionItem path as the open
                        // ones.
                        var recents = SynchRecentSessions(recentchatset.ToArray());
                        if (recents != null)
                            recents.ForEach(a => SessionCacheManager.AddSessionItem(a));
                    }
                    // The cursor starts at 0 and is moved to the server's MaxCSeqId after each
                    // page. Example: with maxcseqid 1200, replies of 500 and then 1000 move begin
                    // twice, and a reply with MaxServerId 0 ends the loop.
                    long begin = 0;
                    // A zero or negative maxcseqid fetches nothing. Stop is checked only here, so
                    // a page already requested is still cached.
                    while (!Stop && maxcseqid > begin)
                    {
                        // Uses SynchMessages' default page size of 500. On any failure it returns
                        // (0, 0, 0, null), and the Item1 check below then ends the loop.
                        var page = SynchMessages(begin, maxcseqid);
                        if (page.Item4 != null)
                            page.Item4.ForEach(a => MessageCacheManager.AddMessageItem(a.BuildMessageItem(0)));
                        // MaxServerId 0 marks the last page; a page that does not move on ends too.
                        if (page.Item1 == 0 || page.Item2 <= begin)
                            break;
                        // The next request starts at the MaxCSeqId this reply reported, not at
                        // begin plus the page size.
                        begin = page.Item2;
                    }
                }
                catch (Exception ex)
                {
                    // Ends both the session and message phases; items cached before the exception
                    // stay cached.
                    LogHelper.Log("同步客户端数据异常" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 停止加载公共数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopSyn()
        {
            // Takes effect only at the checks in StartSyn's task and StartSynClientData's loop. A
            // request already sent still completes.
            Stop = true;
        }

        /// <summary>
        /// 同步公告
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject SyncNotice()
        {
            // Returns the "Data" object of the reply on success and null in every other case,
            // logging the raw body or the exception.
            try
            {
                var url = Config.ServerURL + "/Api/Wechat/GetNotice";
                // The request carries no body.
                var result = HttpModule.HttpPost_WithAuth(url,null);
                JObject noticeData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // A top-level JSON array or scalar gives null through the as-cast, so it is
                    // handled as a failure, not as an exception.
                    noticeData = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as JObject;
                    var success = false;
                    if (noticeData != null)
                    {
                        // The ErrorCode value is cast to the enum and compared with success, the
                        // same check every method here uses.
                        var Code = (EnumErrorCode)CheckData.Check_Int(noticeData["ErrorCode"]);

                        success = Code == EnumErrorCode.success;
                        if(success)
                        {
                            // A missing Data, or one that is not a JSON object, makes FromObject
                            // throw. The catch below turns that into a logged null.
                            return JObject.FromObject(noticeData["Data"]);
                        }
                    }

                    // Reached only when the body was not an object or ErrorCode was not success,
                    // so the raw body is logged.
                    if (!success)
                    {
                        LogHelper.Log("同步公告失败：" + result.Html);
                    }

                }
                else
                {
                    LogHelper.Log("同步公告失败：" + result.Html);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步公告失败：" + ex.ToString());
            }

            // One exit for every failure path: non-OK status, unparsable body, error code or
            // exception.
            return null;
        }
        /// <summary>
        /// 字典表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchDicts()
        {
            // Stays false unless the reply parses and carries a successful ErrorCode. An exception
            // after that point still returns false.
            var success = false;
            try
            {
                var url = Config.ServerURL + "/Api/Wechat/GetDicts";
                // The body is a JSON array of these five dictionary ids. Changing which
                // dictionaries load means editing this list.
                List<int> ids = new List<int>();
                ids.Add(104);
                ids.Add(105);
                ids.Add(106);
                ids.Add(108);
                ids.Add(109);
                var response = HttpModule.HttpPost_WithAuth(url, ids);


                JObject data = null;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        // Check_Int is used here as an extension on the token; elsewhere in the
                        // class it is called as CheckData.Check_Int, with the same result compared
                        // against success.
                        int Code = data["ErrorCode"].Check_Int();

                        if (Code == (int)EnumErrorCode.success)
                        {
                            // A missing Data makes this indexing throw, which the catch logs and
                            // reports as false.
                            if (data["Data"]["Dicts"] != null)
                            {
                                var list = ((JToken)data["Data"]["Dicts"]).ToObject <List<DictionaryItem>>();
                                if (list != null && list.Count > 0)
                                {
                                    SettingCacheManager.AddDicts(list);
                                }
                            }

                            success = true;
                        }
                    }

                    // Logs the raw response body so the server's error reply can be seen.
                    if (!success)
                    {
                        LogHelper.Log("同步公共数据-字典表：" + response.Html);
                    }

                }
                else
                {
                    LogHelper.Log("同步公共数据-字典表：" + response.Html);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("同步公共数据-字典表：" + ex.ToString());
            }

            // true means only that the server answered with success, not that any dictionary was
            // cached.
            return success;
        }

        /// <summary>
        /// 同步快速回复
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReSynchFastreply()
        {
            // Refreshes fast replies in the background and calls FastReplyCompleted(true) only on
            // success. Unlike StartSyn, a failure is never reported to AppGlobal; it shows up only
            // in the log.
            Task.Run(() =>
            {
                try
                {
                    bool success = SynchFastreply();

                    if (success)
                    {
                        AppGlobal.FastReplyCompleted(true);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("同步快速回复失败：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 同步快速回复分类
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchFastreply()
        {
            // The caches are written only on success, so a failed fetch leaves the fast replies
            // cached earlier as they were.
            bool success = false;
            var result = SynchSelfFastreply();
            success = result.Item1;
            if (success)
            {
                // Both lists are passed with true; the group list is written after the reply list.
                FastReplyCacheManager.AddFastreplys(result.Item2, true);
                FastReplyCacheManager.AddFastreplyGroups(result.Item3, true);
            }

            return success;
        }

        /// <summary>
        /// Returns (success, replies, groups). Both lists stay null when success is false, so
        /// callers must check Item1 before using Item2 or Item3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, List<FastreplyItem>, List<FastreplyGroupItem>> SynchSelfFastreply()
        {
            bool success = false;

            List<FastreplyItem> fastReplies = null;
            List<FastreplyGroupItem> fastReplyGroup = null;
            try
            {
                //加载快速回复
                var url = Config.ServerURL + "/Api/quickreply/GetPersonalSequenceQuickReply";
                // The request carries no body.
                var result = HttpModule.HttpPost_WithAuth(url, null);
                
                JObject Obj = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    Obj = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (Obj != null)
                    {
                        EnumErrorCode Code = (EnumErrorCode)CheckData.Check_Int(Obj["ErrorCode"]);
                        if (Code == EnumErrorCode.success)
                        {
                            // A missing PersonalQuickReplies or GroupNames field makes ToString
                            // throw. The catch then logs it and the tuple reports failure.
                            fastReplies = JsonConvert.DeserializeObject<List<FastreplyItem>>(Obj["Data"]["PersonalQuickReplies"].ToString());
                            fastReplyGroup = JsonConvert.DeserializeObject<List<FastreplyGroupItem>>(Obj["Data"]["GroupNames"].ToString());

                            // Set only after both lists have parsed, so a true result means both
                            // deserializations completed.
                            success = true;
                        }
                    }
                    if (!success)
                    {
                        LogHelper.Log("加载个人快速回复失败：" + result.Html);
                    }
                }
                else
                {
                    LogHelper.Log("加载个人快速回复失败：" + result.Html);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("加载个人快速回复失败：" + ex.ToString());
            }

            // Built on every path, including the exception path, so callers always get a tuple and
            // never null.
            return System.Tuple.Create<bool, List<FastreplyItem>, List<FastreplyGroupItem>>(success, fastReplies, fastReplyGroup);
        }

        /// <summary>
        /// 同步会话
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SessionItem SynchSession(string visitorid)
        {
            // Returns the parsed ChatSession on success. A non-OK status or an error code returns
            // null without a log line; only exceptions are logged.
            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetChatSession";
                // The visitor id is sent as an object with a single VisitorId property.
                var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid });


                JObject data = null;
                bool success = false;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        EnumErrorCode Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);

                        success = Code == EnumErrorCode.success;

                        if (success)
                        {
                            // A missing Data or ChatSession field throws here and ends up as a
                            // logged null.
                            return JsonConvert.DeserializeObject<SessionItem>(data["Data"]["ChatSession"].ToString());
                        }
                    }
                    return null;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("同步会话失败：" + ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Posts the array of chat ids as the JSON body and returns the sessions. It returns null
        /// on failure and also when TotalCount is 0, never an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SessionItem> SynchSessions(string[] chatset)
        {
            List<SessionItem> list = null;
            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetChatSessionList";
                var response = HttpModule.HttpPost_WithAuth(url, chatset);
                JObject data = null;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        var code = CheckData.Check_Int(data["ErrorCode"]);

                        if (code == (int)EnumErrorCode.success)
                        {

                            // The list is parsed only when TotalCount is positive. A successful
                            // reply with no sessions therefore returns null.
                            if (CheckData.Check_Int(data["Data"]["TotalCount"]) > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<SessionItem>>(data["Data"]["Data"].ToString());
                            }

                            // An early return on success; the final return is reached only on
                            // failure, with list still null.
                            return list;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取会话队列失败：" + ex.ToString());
            }

            return list;
        }

        /// <summary>
        /// Fetches one page of messages between begin and maxcseqid. It returns (MaxServerId,
        /// MaxCSeqId, TotalCount, list), where list is null when TotalCount is 0 or the call
        /// failed. Every failure yields (0, 0, 0, null).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<int, long,int, List<MessageModel>> SynchMessages(long begin, long  maxcseqid, int maxcount = 500)
        {
            int maxserverseqid = 0;
            // Holds the MaxCSeqId read from the reply, returned as Item2; StartSynClientData uses
            // it as the next begin.
            long _count = 0;
            int _count_query = 0;
            List<MessageModel> list = null;
            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetChatMessages";
                // The cursor pair and page size go as BeginCSeqId, MaxCSeqId and MaxCount.
                var response = HttpModule.HttpPost_WithAuth(url, new {BeginCSeqId=begin,MaxCSeqId= maxcseqid,MaxCount=maxcount });
                JObject data = null;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    bool success = false;

                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        var Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);

                        if (Code == EnumErrorCode.success)
                        {
                            _count = CheckData.Check_Long(data["Data"]["MaxCSeqId"]);
                            // Read as an int while MaxCSeqId is read as a long. StartSynClientData
                            // treats a 0 here as the last page.
                            maxserverseqid = CheckData.Check_Int(data["Data"]["MaxServerId"]);
                            _count_query = CheckData.Check_Int(data["Data"]["TotalCount"]);

                            // A successful reply with a TotalCount of 0 leaves list null but still
                            // counts as success.
                            if (_count_query > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<MessageModel>>(data["Data"]["Data"].ToString());
                            }

                            success = true;
                        }

                    }

                    // Logs the raw body when the reply was not an object or carried an error code.
                    if (!success)
                    {
                        LogHelper.Log("获取会话对话失败：" + response.Html);
                    }

                }
                else
                {
                    LogHelper.Log("获取会话对话失败：" + response.Html);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取会话对话失败：" + ex.ToString());
            }

            // The three counters are returned as read, so on failure callers see zeros;
            // StartSynClientData's Item1 check stops on that.
            return System.Tuple.Create<int, long,int ,List<MessageModel>>(maxserverseqid,_count, _count_query, list);
        }

        /// <summary>
        /// Same request and parsing shape as SynchSessions against the recent-session endpoint. It
        /// returns null on failure or when TotalCount is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SessionItem> SynchRecentSessions(string[] chatset)
        {
            List<SessionItem> list = null;
            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetRecentChatSessionList";
                var response = HttpModule.HttpPost_WithAuth(url, chatset);
                JObject data = null;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        var code = CheckData.Check_Int(data["ErrorCode"]);

                        if (code == (int)EnumErrorCode.success)
                        {

                            if (CheckData.Check_Int(data["Data"]["TotalCount"]) > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<SessionItem>>(data["Data"]["Data"].ToString());
                            }

                            // Returns early on success; on every failure the method falls through
                            // to return null.
                            return list;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取最近会话失败：" + ex.ToString());
            }

            return list;
        }

        /// <summary>
        /// 同步客户信息
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchCustomer(string visitorid)
        {
            // Starts true and is cleared whenever Code is not success. Code starts as error, so a
            // non-OK status or an unparsable body yields false.
            bool success = true;
            try
            {
                CustomerItem customer = null;
                var url = Config.ServerURL + "/Api/WxClient/GetCustomer";
                var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid });

                JObject data = null;
                EnumErrorCode Code = EnumErrorCode.error;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                    }

                    // A successful ErrorCode with no Data returns true without touching the cache.
                    if (Code == EnumErrorCode.success && data["Data"] != null)
                    {
                        customer = data["Data"].ToObject<CustomerItem>();
                        // Cached with the value 30, the same value every cache call in this class
                        // passes.
                        CRMCacheManager.CacheCustomer(customer, 30);
                    }
                }

                // Non-OK status, non-object body and error code all reach here with Code not
                // success, and none of them is logged.
                if (Code != EnumErrorCode.success)
                {
                    success = false;
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("同步客户信息失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 同步访客历史会话
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="sessionid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchHistorySession(string visitorid, string sessionid)
        {
            // Same success rules as SynchCustomer: true only when the reply carries a successful
            // ErrorCode and nothing throws.
            bool success = true;
            try
            {
                ChatSessionItem session = null;
                var url = Config.ServerURL + "/Api/WxClient/GetHistorySession";
                // The session id is sent under the field name ChatId.
                var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid, ChatId = sessionid });

                JObject data = null;
                EnumErrorCode Code = EnumErrorCode.error;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                    }

                    if (Code == EnumErrorCode.success)
                    {
                        // There is no Data null check here. A missing Data throws, and the catch
                        // turns that into false.
                        session = data["Data"].ToObject<ChatSessionItem>();
                        SessionCacheManager.CacheHistorySession(session, 30);
                    }
                }

                if (Code != EnumErrorCode.success)
                {
                    success = false;
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("同步访客历史会话失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 同步历史会话列表
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchHistorySessions(string visitorid)
        {
            // Fetches the visitor's history sessions in pages of 50 starting at page 1, caching
            // each page as it arrives.
            bool success = true;
            try
            {
                int pageIndex = 1;
                int pageSize = 50;
                List<ChatSessionItem> list = null;
                while (true)
                {
                    var url = Config.ServerURL + "/Api/WxClient/GetHistorySessionList";
                    var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid, PageIndex = pageIndex, PageSize = pageSize });

                    JObject data = null;
                    EnumErrorCode Code = EnumErrorCode.error;
                    // Reset for every page, so a reply without a positive TotalCount cannot reuse
                    // the previous page's count.
                    int total = 0;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(response.Html) as JObject;

                        if (data != null)
                        {
                            Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                        }

                        if (Code == EnumErrorCode.success)
                        {
                            total = data["Data"]["TotalCount"].Check_Int();

                            // When TotalCount is 0, list keeps the previous page's value and
                            // nothing is cached, but total being 0 ends the loop at the check
                            // below.
                            if (total > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<ChatSessionItem>>(data["Data"]["Data"].ToString());
                                // Each page is cached separately under the visitor id as soon as
                                // it arrives.
                                SessionCacheManager.CacheHistorySessions(visitorid, list, 30);
                            }
                        }
                    }

                    if (Code != EnumErrorCode.success)
                    {
                        success = false;
                        LogHelper.Log("同步访客历史会话失败：" + response.Html);
                        break;
                    }

                    // Paging ends at the first page that is not full: a TotalCount below pageSize
                    // when it counts this page, or fewer than pageSize items in Data when it
                    // counts all pages (then it never shrinks).
                    // The loop also ends on the first failed page, so pages cached before it stay
                    // cached while the method returns false.
                    if (total < pageSize || list == null || list.Count < pageSize)
                    {
                        break;
                    }

                    // The page size never changes, so page n covers items 50(n-1)+1 through 50n.
                    pageIndex++;
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("同步访客历史会话失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 同步聊天记录
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchHistoryMessages(string visitorid)
        {
            // Same paging as SynchHistorySessions with 500 records per page and the message
            // endpoint and cache.
            bool success = true;
            try
            {
                int pageIndex = 1;
                int pageSize = 500;
                List<ChatMessageItem> list = null;
                while (true)
                {
                    var url = Config.ServerURL + "/Api/WxClient/GetCombineMessageRecords";
                    var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid, PageIndex = pageIndex, PageSize = pageSize });

                    JObject data = null;
                    EnumErrorCode Code = EnumErrorCode.error;
                    int total = 0;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(response.Html) as JObject;

                        if (data != null)
                        {
                            Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                        }

                        if (Code == EnumErrorCode.success)
                        {
                            // TotalCount decides whether Data is parsed at all; a 0 skips parsing
                            // and caching.
                            total = data["Data"]["TotalCount"].Check_Int();

                            if (total > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<ChatMessageItem>>(data["Data"]["Data"].ToString());
                                MessageCacheManager.CacheHistoryChatMessages(visitorid, list, 30);
                            }
                        }
                    }

                    if (Code != EnumErrorCode.success)
                    {
                        success = false;
                        LogHelper.Log("同步聊天记录失败：" + response.Html);
                        break;
                    }

                    // Example where TotalCount counts all records: 1200 records give full pages 1
                    // and 2, then page 3 holds 200 items, which is fewer than 500, so the loop
                    // ends after three requests.
                    if (total < pageSize || list == null || list.Count < pageSize)
                    {
                        break;
                    }

                    // Moves to the next page only after the previous full page has been cached.
                    pageIndex++;
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("同步聊天记录失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 同步轨迹消息
        /// </summary>
        /// <param name="visitorid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchHistoryTracks(string visitorid)
        {
            // Same paging as SynchHistoryMessages, 500 records per page, against the track
            // endpoint and track cache.
            bool success = true;
            try
            {
                int pageIndex = 1;
                int pageSize = 500;
                List<TrackMessageItem> list = null;
                while (true)
                {
                    var url = Config.ServerURL + "/Api/WxClient/GetTrackRecords";
                    var response = HttpModule.HttpPost_WithAuth(url, new { VisitorId = visitorid, PageIndex = pageIndex, PageSize = pageSize });

                    JObject data = null;
                    EnumErrorCode Code = EnumErrorCode.error;
                    int total = 0;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(response.Html) as JObject;

                        if (data != null)
                        {
                            Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                        }

                        if (Code == EnumErrorCode.success)
                        {
                            total = data["Data"]["TotalCount"].Check_Int();

                            if (total > 0)
                            {
                                list = JsonConvert.DeserializeObject<List<TrackMessageItem>>(data["Data"]["Data"].ToString());
                                MessageCacheManager.CacheHistoryTrackMessages(visitorid, list, 30);
                            }
                        }
                    }

                    if (Code != EnumErrorCode.success)
                    {
                        success = false;
                        LogHelper.Log("同步轨迹记录失败：" + response.Html);
                        break;
                    }

                    // When the records total exactly 500 and TotalCount counts them all, page 1 is
                    // full, so page 2 is requested. Its empty Data then has a Count of 0 and ends
                    // the loop.
                    if (total < pageSize || list == null || list.Count < pageSize)
                    {
                        break;
                    }

                    // A failed page breaks out earlier, so the page index never moves past a
                    // failed request.
                    pageIndex++;
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("同步轨迹记录失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 工单
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="ownergid"></param>
        /// <param name="owneroid"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SynchWorkOrders(string visitorid, int owneroid = 0, int ownergid = 0, int size = 20)
        {
            // Makes a single request and loads only page 1. With the default size of 20, at most
            // 20 work orders per call reach the cache, whatever TotalCount says.
            bool success = true;
            try
            {
                int pageIndex = 1;
                var url = Config.ServerURL + "/Api/WxClient/GetWorkOrderList";
                // owneroid and ownergid default to 0 and are sent as given.
                var response = HttpModule.HttpPost_WithAuth(url, new {
                    VisitorId= visitorid,
                    OwnerOId= owneroid,
                    OwnerGId= ownergid,
                    PageIndex= pageIndex,
                    PageSize= size
                });



                JObject data = null;
                EnumErrorCode Code = EnumErrorCode.error;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(response.Html) as JObject;

                    if (data != null)
                    {
                        Code = (EnumErrorCode)CheckData.Check_Int(data["ErrorCode"]);
                    }

                    if (Code == EnumErrorCode.success)
                    {
                        // A TotalCount of 0 skips the cache write but still returns true.
                        int  total = CheckData.Check_Int(data["Data"]["TotalCount"]);
                        if (total > 0)
                        {
                            var   list = JsonConvert.DeserializeObject<List<WorkOrderItem>>(data["Data"]["Data"].ToString());
                            WorkOrderCacheManager.CacheHistoryWorkOrders(visitorid, list, 30);
                        }
                    }
                }

                // Unlike SynchCustomer, this logs the raw body when Code is not success, including
                // after a non-OK status.
                if (Code != EnumErrorCode.success)
                {
                    success = false;
                    LogHelper.Log("获取工单失败：" + response.Html);
                }

            }
            catch (Exception ex)
            {
                success = false;
                LogHelper.Log("获取工单失败：" + ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// 未读会话提醒（数量）
        /// </summary>
        /// <returns>Item1为操作结果，Item2为未读消息数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, int> SynchUnreadNotification()
        {
            // Both stay at false and 0 unless a reply with a successful ErrorCode is parsed, so a
            // failed call reads as (false, 0).
            var success = false;
            int num = 0;

            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetUnReadMsgCount";
                // The request carries no body; the server works out the count.
                var result = HttpModule.HttpPost_WithAuth(url, null);

                JObject data = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (data != null)
                    {
                        var code = CheckData.Check_Int(data["ErrorCode"]);
                        if (code == (int)EnumErrorCode.success)
                        {
                            // The count is read from Data.Count; a missing Data throws and is
                            // reported as (false, 0).
                            num = CheckData.Check_Int(data["Data"]["Count"]);
                            success = true;
                        }
                    }
                    if (!success)
                    {
                        LogHelper.Log("获取未读会话失败：" + result.Html);
                    }
                }
                else
                {
                    LogHelper.Log("获取未读会话失败：" + result.Html);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取未读会话失败：" + ex.ToString());
            }

            // Callers should check Item1, since a count of 0 is returned both for no unread
            // sessions and for a failed call.
            return System.Tuple.Create<bool, int>(success, num);
        }

        /// <summary>
        /// 未处理留言提醒（数量）
        /// </summary>
        /// <returns>Item1为操作结果，Item2为未处理留言数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, int> SynchUntreatedLeaveMessage()
        {
            // Same request and result shape as SynchUnreadNotification, against the untreated
            // leave-message count endpoint.
            var success = false;
            int num = 0;

            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetUntreatedLeaveMessageCount";
                var result = HttpModule.HttpPost_WithAuth(url, null);

                JObject data = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (data != null)
                    {
                        var code = CheckData.Check_Int(data["ErrorCode"]);
                        if (code == (int)EnumErrorCode.success)
                        {
                            // Item2 is set only alongside success = true; on every other path it
                            // stays 0.
                            num = CheckData.Check_Int(data["Data"]["Count"]);
                            success = true;
                        }
                    }
                    if (!success)
                    {
                        LogHelper.Log("获取未处理留言失败：" + result.Html);
                    }
                }
                else
                {
                    LogHelper.Log("获取未处理留言失败：" + result.Html);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取未处理留言失败：" + ex.ToString());
            }

            return System.Tuple.Create<bool, int>(success, num);
        }

        /// <summary>
        /// 未处理工单提醒（数量）
        /// </summary>
        /// <returns>Item1为操作结果，Item2为未处理工单数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tuple<bool, int> SynchUntreatedWorkOrder()
        {
            // Same request and result shape as the other two count methods, against the untreated
            // work-order count endpoint.
            var success = false;
            int num = 0;

            try
            {
                var url = Config.ServerURL + "/Api/WxClient/GetUntreatedWorkOrderCount";
                var result = HttpModule.HttpPost_WithAuth(url, null);

                JObject data = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;

                    if (data != null)
                    {
                        var code = CheckData.Check_Int(data["ErrorCode"]);
                        if (code == (int)EnumErrorCode.success)
                        {
                            // The count comes from Data.Count, as in the other two count methods;
                            // a missing field throws and is reported as (false, 0).
                            num = CheckData.Check_Int(data["Data"]["Count"]);
                            success = true;
                        }
                    }
                    if (!success)
                    {
                        LogHelper.Log("获取未处理工单失败：" + result.Html);
                    }
                }
                else
                {
                    LogHelper.Log("获取未处理工单失败：" + result.Html);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取未处理工单失败：" + ex.ToString());
            }

            return System.Tuple.Create<bool, int>(success, num);
        }
    }
}
