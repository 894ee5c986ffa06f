/*
 * Handles what the main form receives. Chat messages go into the message and session caches and
 * then to the page, one call per visitor. Reminders raise windows, play sounds and update the tray
 * count. Smaller helpers send typing state, operator status, session changes and notice counts to
 * the page as script. Most helpers build that script from a JsCommand prefix, JSON and
 * JsCommand.ParamsCallback, and catch and log their own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Code.Models.Message.General;
using LandaTix.Code.Models.Message.Notice;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 机器人辅助的一次查询：访客消息的文字，那条消息，主窗体
        /// </summary>
        private sealed partial class RoboAssistedTask
        {
            /// <summary>
            /// Filled by DoRoboAssisted; content is the message text with its HTML turned into
            /// plain text.
            /// </summary>
            public string content;
            public MessageItem msg;
            public FMain owner;
        }

        /// <summary>
        /// 聊天消息：访客和坐席的对话内容。消息进缓存，会话的最后一条消息和未读数随之更新，
        /// 再按访客交给界面（Do_AddAllSessions），我的对话里没看的访客消息要提醒
        /// </summary>
        /// <param name="list"></param>
        private void OnReceive_ChatMessage(List<MessageModel> list)
        {
            try
            {
                // msglist keeps every stored item in arrival order. msgremind gets one entry per
                // reminded unread message, so a visitor can appear in it several times. visitorids
                // lists each visitor once, in the order of that visitor's first message.
                List<MessageItem> msglist = new List<MessageItem>();
                List<string> msgremind = new List<string>();
                List<string> visitorids = new List<string>();
                SessionItem session = null;
                Dictionary<string, object> update = new Dictionary<string, object>();
                //
                foreach (MessageModel model in list)
                {
                    //只有 kind 为 0 的是对话消息（同 SynchQueueMessages）
                    if (model.kind != 0) continue;
                    MessageItem item = model.BuildMessageItem(0);
                    // Items without a visitor id are neither cached nor sent to the page.
                    if (string.IsNullOrEmpty(item.visitorid)) continue;
                    //访客的消息，会话没在前台打开着的，算未读
                    bool unread = model.msgtype == (int)EnumMsgType.visitormsg
                        && !(item.visitorid == AppGlobal.CurrentSelected && MainIsActive());
                    // For example, a visitor message for the selected visitor is read while the
                    // main window is active, and unread once the window is in the background;
                    // messages of any other type are always read.
                    item.read = unread ? 0 : 1;
                    //撤回消息：被撤回的那条从缓存里去掉
                    if (model.msgtype == (int)EnumMsgType.undomsg)
                    {
                        // The undo message names the withdrawn message by undoid, and that message
                        // leaves the cache. The undo message itself is still stored and sent
                        // below.
                        UndoMessage undo = JsonConvert.DeserializeObject<UndoMessage>(model.content);
                        MessageCacheManager.RemoveMessageItem(undo.undoid);
                    }
                    MessageCacheManager.AddMessageItem(item);
                    msglist.Add(item);
                    //访客的文字消息交给自动翻译队列（未开启自动翻译时 AddToQueue 清空队列）
                    if (model.msgtype == (int)EnumMsgType.visitormsg && model.contenttype == (int)EnumContentType.txt) Translate.AddToQueue(item);

                    // A visitor missing from the session cache is fetched through SynchSession and
                    // cached before its session is updated.
                    session = SessionCacheManager.GetSessionItem(item.visitorid);
                    if (session == null)
                    {
                        session = SynchCommonData.SynchSession(item.visitorid);
                        SessionCacheManager.AddSessionItem(session, false);
                    }
                    // With no session, the message stays cached and in msglist, but it adds
                    // nothing to visitorids, so the page gets no call for it.
                    if (session == null) continue;
                    // Clearing first stops an unread count set for an earlier message from being
                    // written again for a read one.
                    update.Clear();
                    update["lastmsg"] = Conversation.BuildLastMsg(model);
                    update["lastmsgtime"] = item.createtime;
                    if (unread)
                    {
                        // The count grows by one per unread message; for example, 2 becomes 3.
                        update["unread"] = session.unread + 1;
                        //我接待的、还没人接待的、和我有关的内部咨询
                        if (session.currentoperatorid == Config.OperatorID || session.currentoperatorid == 0 ||
                            (session.accessway == (int)EnumSessionAccessWay.internalconsult
                            && (session.initiator == Config.OperatorID || session.receiver == Config.OperatorID)))
                        {
                            msgremind.Add(session.visitorid);
                        }
                    }
                    SessionCacheManager.UpdateSessionItem(session.visitorid, update);
                    if (!visitorids.Contains(session.visitorid)) { visitorids.Add(session.visitorid); }
                }
                //每个访客的会话和新消息一起交给界面
                foreach (string visitorid in visitorids)
                {
                    // The session is fetched from the cache again after the whole batch's updates,
                    // rather than reusing the loop variable.
                    session = SessionCacheManager.GetSessionItem(visitorid);
                    SynchPageData spdata = new SynchPageData();
                    spdata.Sessions = new List<SessionItem>() { session };
                    // Each visitor's call carries only that visitor's messages, and CurrentSession
                    // is set only for the selected visitor. msgremind is filtered the same way, so
                    // its count is the number of that visitor's reminded messages.
                    spdata.Messages = msglist.Where(m => m.visitorid == visitorid).ToList();
                    if (visitorid == AppGlobal.CurrentSelected)
                    {
                        spdata.CurrentSession = session;
                    }
                    Do_AddAllSessions(session, spdata, msgremind.Where(v => v == visitorid).ToList(), msglist);
                }
            }
            catch (Exception ex)
            {
                // A throw in the first loop ends the batch: earlier messages stay cached, but
                // nothing is sent to the page.
                LogHelper.Log("FMain::OnReceive_ChatMessage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 提醒（在界面线程上）：新对话、对话、排队的访客弹出提醒窗口，响提示音（同 OnReceive_GeneralMessage）；
        /// 新消息响提示音，主窗体不在前台时托盘图标闪烁，notifyIconMain.Tag 记下没看的消息数（见 timerGeneral_Tick）
        /// </summary>
        private void DoRemind(List<string> chatremind, List<string> msgremind, List<string> visitorremind = null, List<string> waitremind = null)
        {
            try
            {
                //打开着的会话不用提醒
                if ((visitorremind != null && visitorremind.Contains(AppGlobal.CurrentSelected)) || (chatremind != null && chatremind.Contains(AppGlobal.CurrentSelected)))
                {
                    // When the selected visitor is among the new-chat or chat reminders, all its
                    // existing reminders are cleared, and the loops below raise no new ones for
                    // it.
                    Remind.DeleteAll(AppGlobal.CurrentSelected);
                }
                if (visitorremind != null)
                {
                    foreach (string visitorid in visitorremind.Where(v => v != AppGlobal.CurrentSelected))
                    {
                        this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlNewChat);
                        AudioPlayer.PlayPhoneComing();
                        Remind.InitPhoneComing(visitorid, RemTopless2);
                    }
                }
                if (chatremind != null)
                {
                    foreach (string visitorid in chatremind.Where(v => v != AppGlobal.CurrentSelected))
                    {
                        this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlToChat);
                        AudioPlayer.PlayWaitMessage();
                        Remind.InitRemindAll(visitorid, -1, MasterToChatCountDown);
                    }
                }
                if (waitremind != null)
                {
                    // Waiting visitors are reminded even when one of them is the selected visitor,
                    // unlike the two lists above.
                    foreach (string visitorid in waitremind)
                    {
                        this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlToWait);
                        AudioPlayer.PlayWaitMessage();
                        Remind.InitWaitinChatRemind(visitorid, RemTopless3, MasterToChatCountDown);
                    }
                }
                if (msgremind != null && msgremind.Count > 0)
                {
                    // The sound plays for any reminded message; the tray count and IsActivated
                    // change only while the main window is not active.
                    AudioPlayer.PlayNewMessage();
                    if (!MainIsActive())
                    {
                        IsActivated = false;
                        // Tag accumulates unseen messages. Convert.ToInt32 gives 0 for a null Tag,
                        // so a first batch of 3 sets it to 3 and a later batch of 2 makes it 5.
                        notifyIconMain.Tag = Convert.ToInt32(notifyIconMain.Tag) + msgremind.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain::DoRemind:" + ex.ToString());
            }
        }

        /// <summary>
        /// 机器人辅助：本地设置 RoboAssisted 为 1 时，访客的文字消息在后台线程上拿去取推荐的词，交给界面（RoboAssistedTask）
        /// </summary>
        private void DoRoboAssisted(MessageItem msg)
        {
            // The setting must equal exactly 1; a null message also returns at once.
            if (msg == null || Config.GetLocalSettingValue<int>(Consts.LocalSetting_RoboAssisted) != 1) return;
            // Nothing here catches exceptions, so content that is not valid JSON throws to the
            // caller.
            TextMessage text = JsonConvert.DeserializeObject<TextMessage>(msg.content);
            if (text == null || string.IsNullOrEmpty(text.content)) return;
            RoboAssistedTask task = new RoboAssistedTask() { content = CheckData.HtmlToText(text.content), msg = msg, owner = this };
            // The task runs on the thread pool, and this method returns without waiting for it.
            Task.Run(new Action(task.Run));
        }

        /// <summary>
        /// 调试：把收到的数据写到页面的控制台，例如 console.info('jsInvoker:messagereceived:2024-01-02 03:04:05.678:{...}');
        /// </summary>
        private void ExecuteLogJavascript(string name, DateTime time, object data)
        {
            try
            {
                // JavaScriptStringEncode escapes the quotes and backslashes in the JSON so it fits
                // inside the single-quoted console.info argument.
                var payload = JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter);
                ExecuteJavascript($"console.info('jsInvoker:{name}:{time:yyyy-MM-dd HH:mm:ss.fff}:{HttpUtility.JavaScriptStringEncode(payload)}');");
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.ExecuteLogJavascript:" + ex.ToString());
            }
        }

        /// <summary>
        /// 访客正在输入（当前打开的访客）：交给界面
        /// </summary>
        private void On_VisitorInputtingNew(InputStatusMessage msg)
        {
            try
            {
                ExecuteJavascript(JsCommand.VisitorInputting + JsonConvert.SerializeObject(msg, Formatting.None) + JsCommand.ParamsCallback);
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_VisitorInputtingNew," + ex.ToString());
            }
        }

        /// <summary>
        /// 坐席状态改变（在界面线程上，缓存已更新）：自己的登录状态和托盘图标，再把坐席交给界面（OperatorStatusTask）
        /// </summary>
        private void On_OperatorStatusChangedNew(OperatorStatusMessage model)
        {
            try
            {
                // The operator is looked up in the settings cache by the message's operatorid.
                // Unlike DoRoboAssisted, the task runs right here on the calling thread.
                new OperatorStatusTask() { osm = model, item = SettingCacheManager.GetOperatorItem(model.operatorid), owner = this }.Run();
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_OperatorStatusChangedNew," + ex.ToString());
            }
        }

        /// <summary>
        /// 当前打开的会话有变化：交给界面，null 时什么也不做
        /// </summary>
        private void LoadConversationLayout(SessionItem session)
        {
            LoadSynchPageData(new SynchPageData() { CurrentSession = session });
        }

        /// <summary>
        /// 会话列表里这些会话有变化：交给界面，null 或空时什么也不做
        /// </summary>
        private void LoadVisitorLayout(List<SessionItem> sessions)
        {
            LoadSynchPageData(new SynchPageData() { Sessions = sessions });
        }

        private void LoadSynchPageData(SynchPageData spdata)
        {
            try
            {
                // IsEmpty decides whether anything is sent, so an update with nothing in it
                // produces no script call.
                if (spdata.IsEmpty) return;
                ExecuteJavascript(JsCommand.UpdateSessionList + JsonConvert.SerializeObject(spdata, Formatting.None) + JsCommand.ParamsCallback);
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.LoadSynchPageData:" + ex.ToString());
            }
        }

        /// <summary>
        /// 刷新某类通知的数量，例如 {"msgtype":67,"number":3}：未读会话数是缓存里有未读消息的会话数，其他种类只带 msgtype
        /// </summary>
        private void RefreshNoticeNumber(int msgtype)
        {
            try
            {
                JObject data = new JObject();
                data.Add("msgtype", msgtype);
                // Only the unread-session kind carries a number, and it counts cached sessions
                // with unread above 0, not messages. For example, sessions with unread 1, 0 and 5
                // give 2.
                if (msgtype == (int)EnumMsgType.unreadsession)
                {
                    data.Add("number", SessionCacheManager.GetSessionCount(s => s.unread > 0));
                }
                ExecuteJavascript(JsCommand.RefreshNoticeNumber + data.ToString(Formatting.None) + JsCommand.ParamsCallback);
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.RefreshNoticeNumber:" + ex.ToString());
            }
        }

        /// <summary>
        /// 未读通知、未处理留言、未处理工单的数量交给界面，例如 {"untreatedleave":4}
        /// </summary>
        private void LoadNoticeCount(JObject data)
        {
            // There is no try here, so a null data throws to the caller.
            ExecuteJavascript(JsCommand.LoadNoticeCount + data.ToString(Formatting.None) + JsCommand.ParamsCallback);
        }
    }
}
