/*
 * Loads and refreshes session and message data for the main form, then passes it to the embedded
 * web page. The queue sync runs on a worker task in three paged passes. It fills the session
 * cache, then the message cache, then the session cache again from the recent-chat set. Only after
 * all three passes does it post the full session list to the page and start `_SynchData`. The
 * receive handler and `Do_AddAllSessions` move their work onto the UI thread with `BeginInvoke`.
 * Exceptions are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;

using Mi.UI;

using Newtonsoft.Json;

using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Helps;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        #region ----Custom Func Methods----

        /// <summary>
        /// 同步数据库中所有消息队列(在绘制完远程页面成功之后进行)
        /// </summary>
        private void SynchQueueMessages()
        {
            //先同步最近会话
            long maxcseqid = 0;
            // All three values come from the out parameters of `GetCompleteChatSet`. `maxcseqid`
            // later caps the message sync.
            List<string> chatset = null;
            List<string> recentchatset = null;
            DataSynchHelps.GetCompleteChatSet(out chatset, out maxcseqid, out recentchatset);
            // The sync runs off the UI thread. The only UI work is the final `BeginInvoke`.
            Task.Run(() =>
            {
                try
                {
                    if (chatset != null && chatset.Count > 0)
                    {
                        int pageindex = 0;
                        int pagecount = 200;//排序&获取会话实时状态 10S--200个会话
                        while (true)
                        {
                            // For example, 450 chats give pages of 200, 200 and 50. The short
                            // third page ends the loop. With exactly 400 chats, the third page is
                            // empty and the loop breaks just below.
                            string[] pagechatset = chatset.Skip(pageindex * pagecount).Take(pagecount).ToArray();
                            if (pagechatset.Length == 0)
                                break;

                            var list = SynchCommonData.SynchSessions(pagechatset);
                            if (list != null && list.Count > 0)
                            {
                                foreach (SessionItem session in list)
                                {
                                    SessionCacheManager.AddSessionItem(session);
                                }
                            }
                            // A page shorter than `pagecount` must be the last one, so the loop
                            // stops without fetching an empty page.
                            if (pagechatset.Length < pagecount)
                                break;
                            else
                                pageindex++;
                        }
                    }

                    //再同步缓存
                    long startTime = 0;
                    while (true)
                    {
                        // The loop uses a time cursor. `Item3 > 0` means `Item4` is read. `Item1
                        // == 0` ends the loop. Otherwise `Item2` becomes the next `startTime`.
                        var messagepagedata = SynchCommonData.SynchMessages(startTime, maxcseqid, 200);
                        if (messagepagedata.Item3 > 0)
                        {
                            foreach (MessageModel msg in messagepagedata.Item4)
                            {
                                // Only models with `kind` 0 are cached, each built with
                                // `BuildMessageItem(1)`.
                                if (msg.kind == 0)
                                    MessageCacheManager.AddMessageItem(msg.BuildMessageItem(1));
                            }
                        }
                        if (messagepagedata.Item1 == 0)
                            break;

                        startTime = messagepagedata.Item2;
                    }

                    //同步最近会话--自己的状态
                    if (recentchatset != null && recentchatset.Count > 0)
                    {
                        int pageindex = 0;
                        int pagecount = 200;
                        while (true)
                        {
                            // This uses the same paging as the first pass, over `recentchatset`
                            // instead.
                            string[] pagechatset = recentchatset.Skip(pageindex * pagecount).Take(pagecount).ToArray();
                            if (pagechatset.Length == 0)
                                break;

                            var list = SynchCommonData.SynchRecentSessions(pagechatset);
                            if (list != null && list.Count > 0)
                            {
                                foreach (SessionItem session in list)
                                {
                                    // These entries are added with the flag `true`, after the
                                    // first pass has already filled the cache.
                                    SessionCacheManager.AddSessionItem(session, true);
                                }
                            }
                            if (pagechatset.Length < pagecount)
                                break;
                            else
                                pageindex++;
                        }
                    }
                    //刷新界面
                    var allsessions = SessionCacheManager.GetSessionList();
                    // `BeginInvoke` needs a window handle. If the form has no handle yet, or has
                    // been disposed, the refresh and the `_SynchData` start are skipped.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            // The page receives every cached session as one JSON call, with dates
                            // formatted by `Consts.DateTimeConverter`.
                            this.ExecuteJavascript(JsCommand.FillClientSessions + JsonConvert.SerializeObject(allsessions, Formatting.None, Consts.DateTimeConverter) + JsCommand.ParamsCallback);
                            // The sync is started only after the caches are filled and the page
                            // has been given the session list.
                            this._SynchData.Start(true);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the remaining passes. Whatever was cached before it stays
                    // in the caches.
                    LogHelper.Log("mainform.synchqueue:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 消息返回(此处不会收到自己发送的消息反射)
        /// </summary>
        private void OnReceived_SynchDataSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            // The debug log is written on the calling thread, before the work moves to the UI
            // thread.
            if (DebugFlag.ShowMessageReceive)
                this.ExecuteLogJavascript("messagereceived", DateTime.Now, e);

            // The handler returns without waiting. The posted work handles notices first, then
            // general messages, then chat messages, and skips any list that is null or empty.
            this.BeginInvoke(new Action(() =>
            {
                try
                {
                    //通知处理(会话内透传等消息)
                    if (e.NoticeList != null && e.NoticeList.Count > 0)
                        this.OnReceive_NoticeMessage(e.NoticeList);

                    //普通消息处理
                    if (e.GeneralList != null && e.GeneralList.Count > 0)
                        this.OnReceive_GeneralMessage(e.GeneralList);

                    //接收消息处理
                    if (e.ChatList != null && e.ChatList.Count > 0)
                        this.OnReceive_ChatMessage(e.ChatList);
                }
                catch (Exception ex)
                {
                    // One failing list stops the lists after it in the same batch.
                    LogHelper.Log("mainform.msgreceived:" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 新会话添加时,添加所有会话
        /// </summary>
        private void Do_AddAllSessions(SessionItem session, SynchPageData spdata, List<string> msgremind, List<MessageItem> msglist)
        {
            // The lookup runs before marshalling, so `msglist` must not be null. If no message
            // matches, `assisted` is null and is passed on unchanged.
            var assisted = msglist.FirstOrDefault(a => a.visitorid == session.visitorid && a.msgtype == 2 && a.contenttype == 0);

            this.BeginInvoke(new Action(() =>
            {
                try
                {
                    //发送到前端页面
                    if (!spdata.IsEmpty)
                    {
                        // This step is skipped when `spdata.IsEmpty`. The reminder and robot steps
                        // below still run.
                        this.ExecuteJavascript(JsCommand.UpdateSessionList + JsonConvert.SerializeObject(spdata, Formatting.None) + JsCommand.ParamsCallback);
                    }

                    //消息内容整理
                    this.DoRemind(null, msgremind);

                    //机器人接口消息处理
                    this.DoRoboAssisted(assisted);
                }
                catch (Exception ex)
                {
                    // A failure in any step stops the steps after it and is only logged.
                    LogHelper.Log("mainform.addallsessions:" + ex.ToString());
                }
            }));
        }

        #endregion
    }
}
