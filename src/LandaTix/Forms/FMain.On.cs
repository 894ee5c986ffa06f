/*
 * Processes batches of pushed messages for the main form. General messages update the session
 * cache and collect visitor ids into refresh and reminder lists. After the loop, one UI update is
 * posted that redraws the layouts and raises reminders. Notice messages are routed by msgtype to
 * handlers that update the operator, customer or count caches on the calling thread, then post any
 * UI work with BeginInvoke. Each handler catches and logs its own exceptions, and MainIsActive
 * reports whether the main form is the active window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Forms.Board;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.General;
using LandaTix.Code.Models.Message.Notice;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 普信：会话的相关信息变了，界面要重新加载相关数据，需要拼接带参数的url，所以单独出来
        /// 特别：因为加载数据的时候可能要处理按钮状态，在此不需要考虑，因为如果新会话没在栏目页面，在状态栏提示
        /// </summary>
        /// <param name="list"></param>
        private void OnReceive_GeneralMessage(List<MessageModel> list)
        {
            try
            {
                // The three reminder lists are filled during the loop and only read after it; each
                // add checks Contains first, so a visitor appearing in several messages of one
                // batch gets at most one reminder of each kind.
                List<string> visitorremind = new List<string>();
                List<string> chatremind = new List<string>();
                List<string> waitremind = new List<string>();
                // visitorids holds every visitor whose cached session changed in this batch; it
                // drives the visitor layout refresh and decides whether the selected conversation
                // reloads.
                List<string> visitorids = new List<string>();

                EnumMsgType msgtype = EnumMsgType.unknown;
                EnumContentType contenttype = EnumContentType.txt;
                SessionItem session = null;
                // One dictionary is reused for every visitorstatus message and is cleared before
                // filling, so keys from an earlier message never carry over.
                Dictionary<string, object> update = new Dictionary<string, object>();
                //
                foreach (MessageModel model in list)
                {
                    // The numeric msgtype is cast straight to the enum; a value with no matching
                    // case falls through the switch and the message is ignored.
                    msgtype = (EnumMsgType)model.msgtype;
                    contenttype = (EnumContentType)model.contenttype;
                    switch (msgtype)
                    {
                        //访客说话，新建了会话
                        case EnumMsgType.newsession:
                            NewSessionMessage newsessionmsg = JsonConvert.DeserializeObject<NewSessionMessage>(model.content);
                            // A newsession for a visitor already in the cache is skipped entirely:
                            // no cache write, no refresh and no new-chat reminder.
                            session = SessionCacheManager.GetSessionItem(newsessionmsg.visitorid);
                            if (session == null)
                            {
                                SessionCacheManager.AddSessionItem(newsessionmsg.session, false);
                                if (!visitorids.Contains(newsessionmsg.visitorid)) { visitorids.Add(newsessionmsg.visitorid); }
                                if (!visitorremind.Contains(newsessionmsg.visitorid)) { visitorremind.Add(newsessionmsg.visitorid); }
                            }
                            break;
                        //访客正在输入
                        case EnumMsgType.visitorinputting:
                            // Inputting notices are handled at once, per message, and do not mark
                            // the visitor for a layout refresh.
                            On_VisitorInputting(model);
                            break;
                        //访客输入结束
                        case EnumMsgType.visitorinputend:
                            // Input-end messages are accepted but trigger no action.
                            break;
                        //会话内容更新（同一个访客只需要提示一次，所以最后做）
                        case EnumMsgType.sessionupdate:
                            SessionUpdateMessage updatemsg = JsonConvert.DeserializeObject<SessionUpdateMessage>(model.content);
                            // Updates for visitors missing from the cache are dropped; cached ones
                            // get the partial field map applied and are refreshed, but raise no
                            // reminder.
                            session = SessionCacheManager.GetSessionItem(updatemsg.visitorid);
                            if (session != null)
                            {
                                SessionCacheManager.UpdateSessionItem(session.visitorid, updatemsg.update);
                                if (!visitorids.Contains(updatemsg.visitorid)) { visitorids.Add(updatemsg.visitorid); }
                            }
                            break;
                        //访客的状态发生变化
                        //进入状态后需要处理的：展现访客，在线会话提示，等待会话提示
                        case EnumMsgType.visitorstatus:
                            VisitorStatusMessage vsmodel = JsonConvert.DeserializeObject<VisitorStatusMessage>(model.content);
                            session = SessionCacheManager.GetSessionItem(vsmodel.visitorid);
                            if (session == null)
                            {
                                // A status for an unknown visitor first fetches the session
                                // through SynchSession and caches it; the null check below covers
                                // a fetch that returns nothing.
                                session = SynchCommonData.SynchSession(vsmodel.visitorid);
                                SessionCacheManager.AddSessionItem(session, false);
                            }
                            if (session != null)
                            {
                                update.Clear();
                                // Seven status-related fields from the message overwrite the
                                // cached session, whatever their previous values.
                                update["status"] = vsmodel.status;
                                update["currentoperatorid"] = vsmodel.currentoperatorid;
                                update["currentoperatorgid"] = vsmodel.currentoperatorgid;
                                update["lastchatoid"] = vsmodel.lastchatoid;
                                update["lastchatgid"] = vsmodel.lastchatgid;
                                update["chatoperatorids"] = vsmodel.chatoperatorids;
                                update["inviteoperatorids"] = vsmodel.inviteoperatorids;
                                SessionCacheManager.UpdateSessionItem(session.visitorid, update);
                                if (!visitorids.Contains(vsmodel.visitorid)) { visitorids.Add(vsmodel.visitorid); }
                                // A chat reminder is queued when this operator is the current
                                // operator, or when the session is an internal consult whose
                                // initiator or receiver is this operator. Example: status chat,
                                // currentoperatorid 7 and Config.OperatorID 7 queue the visitor.
                                if (vsmodel.status == (int)EnumVisitorStatus.chat)
                                {
                                    if ((vsmodel.currentoperatorid == Config.OperatorID) ||
                                        (session.accessway == (int)EnumSessionAccessWay.internalconsult
                                        && (session.initiator == Config.OperatorID || session.receiver == Config.OperatorID)))
                                    {
                                        if (!chatremind.Contains(vsmodel.visitorid)) { chatremind.Add(vsmodel.visitorid); }
                                    }
                                }
                                else if (vsmodel.status == (int)EnumVisitorStatus.wait)
                                {
                                    //没有管理权限的，还有管理他人会话权限的可以提醒
                                    if (!PermissionHelper.CheckPermission(Config.RolePermission, EnumOperatorPermission.k12)
                                        || (!string.IsNullOrEmpty(session.chatoperatorids) && session.chatoperatorids.Contains(Config.OperatorID.ToString())))
                                    {
                                        // A wait reminder is queued when the operator lacks
                                        // permission k12, or when the text of the operator id
                                        // appears in the session's chatoperatorids string.
                                        if (!waitremind.Contains(session.visitorid)) { waitremind.Add(session.visitorid); }
                                    }
                                }
                            }
                            break;
                    }
                }
                // sessions stays null when no visitor changed, and that null is passed on to
                // LoadVisitorLayout; it also gates the new-chat reminders below.
                List<SessionItem> sessions = null;
                if (visitorids.Count > 0)
                {
                    sessions = new List<SessionItem>();
                    foreach (string visitorid in visitorids)
                    {
                        sessions.Add(SessionCacheManager.GetSessionItem(visitorid));
                    }
                }
                SynchPageData condata = new SynchPageData();
                condata.Sessions = sessions;
                // The selected conversation is reloaded only when its visitor changed in this
                // batch; otherwise CurrentSession stays null.
                if (!string.IsNullOrEmpty(AppGlobal.CurrentSelected))
                {
                    session = SessionCacheManager.GetSessionItem(AppGlobal.CurrentSelected);
                    if (session != null && visitorids.Contains(session.visitorid))
                    {
                        condata.CurrentSession = session;
                    }
                }
                // Everything above runs on the calling thread. The UI work is posted with
                // BeginInvoke, which needs a live window handle, so it is skipped when the form
                // has no handle yet or is disposed.
                if (!IsHandleCreated || IsDisposed) return;
                this.BeginInvoke(new Action(() =>
                {
                    RefreshNoticeNumber((int)EnumMsgType.unreadsession);
                    LoadConversationLayout(condata.CurrentSession);
                    LoadVisitorLayout(condata.Sessions);

                    //处理会话的提示
                    if (visitorremind.Contains(AppGlobal.CurrentSelected) || chatremind.Contains(AppGlobal.CurrentSelected))
                    {
                        Remind.DeleteAll(AppGlobal.CurrentSelected);
                    }
                    // Each new session for a visitor other than the selected one shows a popup,
                    // plays the phone-coming sound and starts a phone-coming reminder.
                    foreach (string visitorid in visitorremind)
                    {
                        if (visitorid != AppGlobal.CurrentSelected && condata.Sessions != null)
                        {
                            this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlNewChat);
                            AudioPlayer.PlayPhoneComing();
                            Remind.InitPhoneComing(visitorid, RemTopless2);
                        }
                    }
                    // Chat reminders also skip the selected visitor and start a reminder with the
                    // MasterToChatCountDown countdown.
                    foreach (string visitorid in chatremind)
                    {
                        if (visitorid != AppGlobal.CurrentSelected)
                        {
                            this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlToChat);
                            AudioPlayer.PlayWaitMessage();
                            Remind.InitRemindAll(visitorid, -1, MasterToChatCountDown);
                        }
                    }
                    // Wait reminders are shown for every listed visitor, including the selected
                    // one, unlike the two loops above.
                    foreach (string visitorid in waitremind)
                    {
                        this.ShowVisitorRemind(new string[] { visitorid, RemCurrent, RemNew }, RemTtlToWait);
                        AudioPlayer.PlayWaitMessage();
                        Remind.InitWaitinChatRemind(visitorid, RemTopless3, MasterToChatCountDown);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any exception, such as one malformed message, stops the rest of the batch and
                // the UI update; it is only logged.
                LogHelper.Log("FMain::OnReceive_GeneralMessage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 访客输入状态通知（企信特有）
        /// </summary>
        /// <param name="model"></param>
        private void On_VisitorInputting(MessageModel model)
        {
            try
            {
                //只处理当前选中的访客
                InputStatusMessage msg = JsonConvert.DeserializeObject<InputStatusMessage>(model.content);
                // The content is deserialized first, then dropped when nothing is selected or it
                // belongs to a different visitor.
                if (string.IsNullOrEmpty(AppGlobal.CurrentSelected) || AppGlobal.CurrentSelected != msg.visitorid) return;
                // The input indicator is drawn on the UI thread; this method itself may run on the
                // receiving thread.
                BeginInvoke(new Action(() => { On_VisitorInputtingNew(msg); }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_VisitorInputting," + ex.ToString());
            }
        }

        /// <summary>
        /// 系统通知，例如状态更新，企信的控制
        /// </summary>
        /// <param name="list"></param>
        private void OnReceive_NoticeMessage(List<MessageModel> list)
        {
            try
            {
                EnumMsgType msgtype = EnumMsgType.unknown;
                EnumContentType contenttype = EnumContentType.txt;
                //
                foreach (MessageModel model in list)
                {
                    msgtype = (EnumMsgType)model.msgtype;
                    contenttype = (EnumContentType)model.contenttype;
                    // Only operator status, operator update, customer update and the four count
                    // types are handled; other types are ignored.
                    switch (msgtype)
                    {
                        //坐席状态发生变化
                        case EnumMsgType.operatorstatus:
                            On_OperatorStatusChanged(model);
                            break;
                        //坐席信息发生变化
                        case EnumMsgType.operatorupdate:
                            On_OperatorUpdate(model);
                            break;
                        //客户信息发生变化
                        case EnumMsgType.customerupdate:
                            On_CustomerUpdate(model);
                            break;
                        //平台消息
                        case EnumMsgType.platformmsg:
                        //未读通知数量
                        case EnumMsgType.unreadnoti:
                        //未处理的留言
                        case EnumMsgType.untreatedlm:
                        //未处理的工单
                        case EnumMsgType.untreatedwo:
                            // The four count types share one handler, which chooses what to resync
                            // from msgtype.
                            On_NoticeCountChanged(model);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::OnReceive_NoticeMessage:" + ex.ToString());
            }
        }

        /// <summary>
        /// 监听到通知的数量发生变化
        /// 按消息种类同步对应的数量：平台消息和未读通知，未处理留言，未处理工单
        /// </summary>
        private void On_NoticeCountChanged(MessageModel model)
        {
            try
            {
                JObject data = null;
                //
                Tuple<bool, int> unread = null;
                Tuple<bool, int> leave = null;
                Tuple<bool, int> work = null;
                // Platform messages and unread notifications both resync the same unread count.
                // Each Synch call returns a (success, count) pair; on failure data stays null and
                // no UI update is posted. Example: untreatedlm returning (true, 3) posts
                // {"untreatedleave": 3}.
                if (((EnumMsgType)model.msgtype) == EnumMsgType.platformmsg || ((EnumMsgType)model.msgtype) == EnumMsgType.unreadnoti)
                {
                    unread = SynchCommonData.SynchUnreadNotification();
                    if (unread.Item1 == true)
                    {
                        data = new JObject();
                        data.Add("unreadmsg", unread.Item2);
                    }
                }
                else if (((EnumMsgType)model.msgtype) == EnumMsgType.untreatedlm)
                {
                    leave = SynchCommonData.SynchUntreatedLeaveMessage();
                    if (leave.Item1 == true)
                    {
                        data = new JObject();
                        data.Add("untreatedleave", leave.Item2);
                    }
                }
                else if (((EnumMsgType)model.msgtype) == EnumMsgType.untreatedwo)
                {
                    work = SynchCommonData.SynchUntreatedWorkOrder();
                    if (work.Item1 == true)
                    {
                        data = new JObject();
                        data.Add("untreatedwork", work.Item2);
                    }
                }
                // data is built here and only read by the posted delegate, so LoadNoticeCount
                // receives a single key per message.
                if (data != null)
                {
                    this.BeginInvoke(new Action(() =>
                    {
                        this.LoadNoticeCount(data);
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_NoticeCountChanged:" + ex.ToString());
            }
        }

        /// <summary>
        /// 坐席状态改变
        /// </summary>
        private void On_OperatorStatusChanged(MessageModel cm)
        {
            OperatorStatusMessage model;

            try
            {
                model = JsonConvert.DeserializeObject<OperatorStatusMessage>(cm.content);
                // Seven fields of the operator record are replaced in the settings cache on the
                // calling thread, before the UI delegate is queued.
                Dictionary<string, object> update = new Dictionary<string, object>() { { "status", model.status } };
                update.Add("chatstatus", model.chatstatus);
                update.Add("soundstatus", model.soundstatus);
                update.Add("visitormax", model.visitormax);
                update.Add("voicepopup", model.voicepopup);
                update.Add("voicestatus", model.voicestatus);
                update.Add("voicephone", model.voicephone);
                SettingCacheManager.UpdateOperatorItem(model.operatorid, update);
                // The deserialized model is captured and handed to the UI thread for the visible
                // status change.
                this.BeginInvoke(new Action(() => { On_OperatorStatusChangedNew(model); }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_OperatorStatusChanged," + ex.ToString());
            }
        }

        /// <summary>
        /// 坐席信息修改（目前主要是昵称）
        /// </summary>
        /// <param name="model"></param>
        private void On_OperatorUpdate(MessageModel model)
        {
            OperatorUpdateMessage om;
            try
            {
                om = JsonConvert.DeserializeObject<OperatorUpdateMessage>(model.content);
                // A false result from the cache update stops here, so nothing on screen is
                // refreshed.
                if (!SettingCacheManager.UpdateOperatorItem(om.id, om.update))
                {
                    return;
                }
                this.BeginInvoke(new Action(() =>
                {
                    RefreshNoticeNumber((int)EnumMsgType.operatorupdate);
                    // Every open remind window re-reads its information after the operator cache
                    // changes.
                    if (AllRemindWindow.Count > 0)
                    {
                        foreach (var item in AllRemindWindow)
                        {
                            item.UpdateInfo();
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_OperatorUpdate," + ex.ToString());
            }
        }

        /// <summary>
        /// 会话的客户信息有更新
        /// </summary>
        /// <param name="model"></param>
        private void On_CustomerUpdate(MessageModel model)
        {
            CustomerUpdateMessage cm;
            CustomerItem customer;
            try
            {
                cm = JsonConvert.DeserializeObject<CustomerUpdateMessage>(model.content);
                // The customer cache is updated first; a false result, or no cached customer
                // afterwards, returns before any UI work.
                if (!CRMCacheManager.UpdateCustomerItem(cm.visitorid, cm.update, true))
                {
                    return;
                }
                customer = CRMCacheManager.GetCustomerItem(cm.visitorid);
                if (customer == null)
                {
                    return;
                }
                // The payload carries the visitor id, a customerid field and the cached customer
                // serialized for the conversation message board.
                JObject jo = new JObject();
                jo.Add("visitorid", cm.visitorid);
                jo.Add("customerid", 0);
                // JToken.FromObject serializes the customer here on the calling thread, so the
                // posted delegate reads that snapshot.
                jo.Add("customer", JToken.FromObject(customer));

                this.BeginInvoke(new Action(() =>
                {
                    BoardConversationMessageList.NoticeCustomerIDDynamicGet(jo);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormMain::On_CustomerUpdate," + ex.ToString());
            }
        }

        /// <summary>
        /// 是否前台激活：在打开的窗体中找到主界面，判断它是否为当前激活的窗口
        /// </summary>
        /// <returns></returns>
        private bool MainIsActive()
        {
            // index stays -1 unless a matching form is found.
            int index = -1;
            int pnumber;

            for (pnumber = 0; pnumber < Application.OpenForms.Count; pnumber++)
            {
                // Forms are matched by Name, either "FMain" or "FormMain"; the first match wins.
                if (Application.OpenForms[pnumber].Name == "FMain" || Application.OpenForms[pnumber].Name == "FormMain")
                {
                    index = pnumber;
                    break;
                }
            }
            if (index == -1)
            {
                // With no main form open, the main window cannot be active.
                return false;
            }
            // The main form counts as active only when its handle equals the handle returned by
            // WinAPI.GetActiveWindow.
            return WinAPI.GetActiveWindow() == Application.OpenForms[index].Handle;
        }
    }
}
