/*
 * Polls the chat server in a loop on a BackgroundWorker. Each cycle waits PollInterval, then posts
 * the three sequence ids to chat.ashx, adding the current session when a typing state is pending,
 * and turns the JSON reply into a DoWorkCompletedResult. The completion handler reads that result.
 * It raises OnSuccess with the message lists, or OnError for fatal or repeated failures, and
 * otherwise calls Start(false) to begin the next cycle. The ids from one good reply are sent with
 * the next request, and ErrorCounter carries over between cycles until a success resets it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
namespace LandaTix.Code
{
    /// <summary>
    /// One shared instance is created on first read of Instance; the public constructor still
    /// allows separate instances, each with its own worker, ids and counter.
    /// </summary>
    public class SynchData
    {
        //<summary>
        // 实例化类
        //</summary>
        public static SynchData Instance
        {
            get { return _Instance ?? (_Instance = new SynchData()); }
        }

        private static SynchData _Instance;

        //<summary>
        // 后台轮循线程
        //</summary>
        private BackgroundWorker bgw;

        //<summary>
        // 轮循同步数据成功
        //</summary>
        public event OnSynchDataSuccessHandler OnSuccess;

        //<summary>
        // 轮循同步数据失败
        //</summary>
        public event OnSynchDataErrorHandler OnError;

        /// <summary>
        /// Failure score that decides when a failure is reported: a worker exception adds 1, a
        /// SYS-10 reply 1, a network failure 2 and a SYS-100 reply 11 per cycle, and a good reply
        /// or Start(true) sets it back to 0.
        /// </summary>
        private int ErrorCounter;

        /// <summary>
        /// A cycle that begins with this set makes no request and returns code "1"; while it is
        /// true the completion handler starts no further cycle.
        /// </summary>
        public bool Cancel;

        public static long Ticks = 0;

        /// <summary>
        /// CSeqId, JSeqId and NSeqId hold the values from the last good reply and go out as cseqid,
        /// jseqid and nseqid in the next request; all start at 0.
        /// </summary>
        public long CSeqId;

        public long JSeqId;

        public long NSeqId;

        /// <summary>
        /// Delay in milliseconds before each request, shared by all instances: a reply with data
        /// sets it to 2500, and each empty reply adds 100 until it reaches 4000, which takes
        /// fifteen empty polls.
        /// </summary>
        public static int PollInterval = 2500;

        //<summary>
        // 构造函数
        //</summary>				
        public SynchData()
        {
            bgw = null;
            bgw = new BackgroundWorker();
            bgw.WorkerReportsProgress = false;
            bgw.WorkerSupportsCancellation = true;
            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            OnSuccess = null;
            OnError = null;
            Cancel = false;
            CSeqId = 0;
            NSeqId = 0;
            JSeqId = 0;
            ErrorCounter = 0;
        }

        // <summary>
        //  启动
        // </summary>
        public void Start(bool start)
        {
            // RunWorkerAsync throws while the worker is busy, so a repeated Start does not run it
            // again; an outside start after Stop clears the stop flag so the loop carries on.
            if (bgw.IsBusy)
            {
                if (start && Cancel)
                {
                    ErrorCounter = 0;
                    Cancel = false;
                }
                return;
            }
            // A non-positive AccountID counts as not logged in, so the worker is not started and
            // only an OnError subscriber hears of it.
            if (Config.AccountID <= 0)
            {
                LogHelper.Log("SynchData->Start: 用户未登录");
                if (OnError == null) return;
                SynchDataErrorEventArgs errorevent = new SynchDataErrorEventArgs();
                errorevent.Error = "用户未登录！";
                OnError(this, errorevent);
                return;
            }
            // Only an outside Start(true) clears ErrorCounter and Cancel; the completion handler
            // restarts with Start(false), so the score keeps growing over a run of failures and a
            // pending Stop stays in force.
            bool e = start;
            if (e)
            {
                ErrorCounter = 0;
                Cancel = false;
            }
            bgw.RunWorkerAsync();
        }

        //<summary>
        //停止
        //</summary>
        public void Stop()
        {
            // Cancel is set first so the completion handler will not restart. CancelAsync is only
            // a request, which DoWork checks before sleeping and after the reply, so a cycle
            // already waiting or posting still finishes.
            Cancel = true;
            if (bgw.IsBusy)
                bgw.CancelAsync();
        }

        //<summary>
        //后台工作结束时
        //</summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                string errmsg = string.Empty;
                // A cancelled cycle is restarted only when Cancel is false, that is when it was
                // never set or a Start(true) has cleared it since.
                if (e.Cancelled)
                {
                    if (!Cancel) Start(false);
                    return;
                }

                // An exception that escapes DoWork adds 1 to the score; past 100 it is logged and
                // reported and the loop ends, otherwise control reaches the restart at the bottom.
                if (e.Error != null)
                {
                    ErrorCounter++;
                    if (ErrorCounter > 100)
                    {
                        LogHelper.Log("SynchData->bgw_RunWorkerCompleted:" + e.Error.ToString());
                        // With or without a subscriber this path returns before the restart at the
                        // end, so polling stops here.
                        if (OnError == null) return;
                        errmsg = e.Error.Message;
                        SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                        error.Error = errmsg;
                        OnError(this, error);
                        return;
                    }
                }
                else
                {
                    // Every DoWork path that is not cancelled sets a result; any exception in this
                    // handler lands in the outer catch, and no restart follows.
                    DoWorkCompletedResult result = e.Result as DoWorkCompletedResult;
                    // The prefix test matches both "SYS-10" and "SYS-100", so every failure DoWork
                    // reports enters here and first adds 1.
                    if (result.code.StartsWith("SYS-10"))
                    {
                        ErrorCounter++;
                        if (ErrorCounter > 100)
                        {
                            LogHelper.Log("SynchData->bgw_RunWorkerCompleted:" + result.code + "," + ((!string.IsNullOrEmpty(result.error)) ? result.error : ""));
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = result.error;
                            OnError(this, error);
                            return;
                        }
                        string detail = result.error;
                        if (!string.IsNullOrEmpty(result.errormsg))
                        {
                            detail = detail + "," + result.errormsg;
                        }
                        // An exception in DoWork weighs 10 more. In a run of such cycles the score
                        // goes 11, 22, … 110, and the eleventh cycle's first increment reaches 111
                        // and is reported above.
                        if (string.Compare(result.code, "SYS-100") == 0)
                        {
                            ErrorCounter += 10;
                            LogHelper.Log("SynchData->bgw_RunWorkerCompleted:" + detail);
                        }

                        // The server's error text is matched exactly. These account, maintenance
                        // and version cases end the loop at once through OnError, with one fixed
                        // message for each grouped pair, and return without restarting even when
                        // nobody subscribes.
                        if (string.Compare(result.error, "账号已在别处登录") == 0)
                        {
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = result.error;
                            OnError(this, error);
                            return;
                        }
                        else if (string.Compare(result.error, "登录已过期，请重新登录") == 0
                            || string.Compare(result.error, "登录凭证无效") == 0)
                        {
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = "登录已过期，请重新登录";
                            OnError(this, error);
                            return;
                        }
                        else if (string.Compare(result.error, "网络连接失败") == 0)
                        {
                            // A network failure adds a second point, so from 0 the score runs 2,
                            // 4, … 100, and the next cycle's first increment reaches 101 and is
                            // caught by the check above. This block reports and resets to 0 only
                            // when the score reaches 101 here, as after an odd step such as a
                            // worker exception.
                            ErrorCounter++;
                            if (ErrorCounter > 100)
                            {
                                if (!string.IsNullOrEmpty(result.errormsg))
                                {
                                    LogHelper.Log("SynchData->bgw_RunWorkerCompleted:" + result.errormsg);
                                }
                                if (OnError == null) return;
                                ErrorCounter = 0;
                                SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                                error.Error = "网络连接失败";
                                OnError(this, error);
                                return;
                            }
                            // The score bands pick the level passed to AppGlobal.NetworkError
                            // while retries go on. With steps of 2, level 0 is sent at 12–28,
                            // level 2 at 42–58 and level 3 at 82–98, and scores between the bands
                            // send nothing.
                            if (ErrorCounter > 10 && ErrorCounter < 30)
                            {
                                AppGlobal.NetworkError(0, String.Empty);
                            }
                            else if (ErrorCounter > 40 && ErrorCounter < 60)
                            {
                                AppGlobal.NetworkError(2, String.Empty);
                            }
                            else if (ErrorCounter > 80 && ErrorCounter < 100)
                            {
                                AppGlobal.NetworkError(3, String.Empty);
                            }
                        }
                        else if (string.Compare(result.error, "账号已被禁用") == 0)
                        {
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = "账号已被禁用";
                            OnError(this, error);
                            return;
                        }
                        else if (string.Compare(result.error, "服务器维护中") == 0)
                        {
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = "服务器维护中";
                            OnError(this, error);
                            return;
                        }
                        else if (string.Compare(result.error, "客户端版本过低") == 0
                            || string.Compare(result.error, "请升级客户端") == 0)
                        {
                            if (OnError == null) return;
                            SynchDataErrorEventArgs error = new SynchDataErrorEventArgs();
                            error.Error = "客户端版本过低";
                            OnError(this, error);
                            return;
                        }
                    }
                    else if (string.Compare(result.code, "0") == 0)
                    {
                        ErrorCounter = 0;
                        if (OnSuccess != null)
                        {
                            SynchDataSuccessEventArgs success = new SynchDataSuccessEventArgs();
                            success.ChatList = result.ChatList;
                            success.GeneralList = result.GeneralList;
                            success.NoticeList = result.NoticeList;
                            // The ids were already updated by DoWork from this reply and are
                            // joined in c, j, n order, e.g. CSeqId 120, JSeqId 4 and NSeqId 9 give
                            // "120,4,9".
                            success.ResultSeqID = CSeqId + "," + JSeqId + "," + NSeqId;
                            OnSuccess(this, success);
                        }
                    }
                    else if (string.Compare(result.code.ToString(), "1") == 0)
                    {
                        // Code "1" means DoWork saw Cancel set before polling, so the loop ends
                        // here without a restart. Clearing Cancel means the next Start, even
                        // Start(false), runs a full cycle.
                        ErrorCounter = 0;
                        Cancel = false;
                        return;
                    }
                }

                // Reached after a success or after a failure that is not final; errmsg is still
                // empty on these paths, so the next cycle starts unless Cancel is set.
                if (!Cancel && string.IsNullOrEmpty(errmsg))
                {
                    Start(false);
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged, and since the restart at the end is skipped,
                // polling waits for the next outside Start.
                LogHelper.Log("SynchData->bgw_RunWorkerCompleted:" + ex.ToString());
            }
        }

        //<summary>
        //后台工作
        //</summary>
        void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            string html = string.Empty;
            try
            {
                //检查是否工作线程中止
                if (worker.CancellationPending)
                {
                    // With e.Cancel set the completion handler sees e.Cancelled and does not read
                    // e.Result.
                    e.Cancel = true;
                    return;
                }
                if (Cancel)
                {
                    e.Result = new DoWorkCompletedResult() { code = "1" };
                    return;
                }
                // The wait runs on the worker thread before every request, the first after Start
                // included; a zero or negative interval polls with no delay.
                if (PollInterval > 0)
                {
                    Thread.Sleep(PollInterval);
                }
                string url = Config.ServerURL + "/chat/chat.ashx";
                string sessionlist = string.Empty;
                // A pending typing state is sent only when the InputStateSync setting is 1 and
                // InputStateDisabled is not 1. The flag is cleared whenever this check passes,
                // even if the session does not qualify, so one input event is sent at most once.
                if (!string.IsNullOrEmpty(AppGlobal.CurrentSelected)
                    && AppGlobal.IsInputState > 0
                    && Config.GetLocalSettingValue<int>("InputStateSync") == 1
                    && Config.GetLocalSettingValue<int>("InputStateDisabled") != 1)
                {
                    SessionItem item = SessionCacheManager.GetSessionItem(AppGlobal.CurrentSelected);
                    // Only sessions with status 3 that the operator belongs to are sent. For
                    // accessway 1 or 3 the operator must be the current operator, for accessway 2
                    // the initiator or the receiver, and other accessway values are never sent.
                    if (item != null && item.status == 3)
                    {
                        bool isOwnSession;
                        if (item.accessway == 1 || item.accessway == 3)
                        {
                            isOwnSession = item.currentoperatorid == Config.OperatorID;
                        }
                        else if (item.accessway == 2)
                        {
                            isOwnSession = item.initiator == Config.OperatorID || item.receiver == Config.OperatorID;
                        }
                        else
                        {
                            isOwnSession = false;
                        }
                        if (isOwnSession)
                        {
                            sessionlist = AppGlobal.CurrentSelected;
                        }
                    }
                    AppGlobal.IsInputState = 0;
                }
                HttpResult hr;
                // The ids sent are those saved from the previous good reply, all 0 on the first
                // poll, and sessionlist stays empty when no typing state qualifies.
                hr = HttpModule.HttpPost_WithAuth(url, new
                {
                    cseqid = CSeqId,
                    jseqid = JSeqId,
                    nseqid = NSeqId,
                    sessionlist = sessionlist
                });
                JObject jo = null;
                List<MessageModel> chatlist = null;
                List<MessageModel> generallist = null;
                List<MessageModel> noticelist = null;
                // Only HTTP 200 is parsed; any other status becomes a network failure, with the
                // response text kept in errormsg for the log.
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    // Checking again after the post means a Stop during the wait or the request
                    // drops this reply unread.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    html = hr.Html;
                    jo = JsonConvert.DeserializeObject(html) as JObject;
                    // Text that parses but is not a JSON object is reported under SYS-10; text
                    // that is not valid JSON throws and becomes SYS-100 below.
                    if (jo == null)
                    {
                        e.Result = new DoWorkCompletedResult()
                        {
                            code = "SYS-10",
                            error = "返回数据格式错误"
                        };
                        return;
                    }

                    EnumErrorCode retcode = (EnumErrorCode)CheckData.Check_Int(jo["code"]);
                    if (retcode == EnumErrorCode.success)
                    {
                        // Ticks and the ids are stored before the lists are read, so they advance
                        // even for an empty reply.
                        Ticks = CheckData.Check_Long(jo["data"]["ticks"]);
                        CSeqId = CheckData.Check_Long(jo["data"]["cseqid"]);
                        JSeqId = CheckData.Check_Long(jo["data"]["jseqid"]);
                        NSeqId = CheckData.Check_Long(jo["data"]["nseqid"]);
                        // The lists are read only when hasdata is positive and stay null
                        // otherwise, which also picks between resetting the interval and slowing
                        // it.
                        if (CheckData.Check_Int(jo["data"]["hasdata"]) > 0)
                        {
                            chatlist = jo["data"]["chatlist"].ToObject<List<MessageModel>>();
                            generallist = jo["data"]["generallist"].ToObject<List<MessageModel>>();
                            noticelist = jo["data"]["noticelist"].ToObject<List<MessageModel>>();
                            PollInterval = 2500;
                        }
                        else if (PollInterval < 4000)
                        {
                            PollInterval += 100;
                        }
                        e.Result = new DoWorkCompletedResult()
                        {
                            code = "0",
                            ChatList = chatlist,
                            GeneralList = generallist,
                            NoticeList = noticelist
                        };
                    }
                    else
                    {
                        // A non-success server code becomes SYS-10 carrying the server's error
                        // text, which the completion handler compares word for word.
                        e.Result = new DoWorkCompletedResult()
                        {
                            code = "SYS-10",
                            error = CheckData.Check_String(jo["error"])
                        };
                    }
                }
                else
                {
                    e.Result = new DoWorkCompletedResult()
                    {
                        code = "SYS-10",
                        error = "网络连接失败",
                        errormsg = hr.Html
                    };
                }
            }
            catch (Exception ex)
            {
                // Failures in the request, the parse or the list conversion become SYS-100; when a
                // reply was read, its text is put in front, e.g. reply T gives "【html=T】" followed
                // by the exception message.
                e.Result = new DoWorkCompletedResult()
                {
                    code = "SYS-100",
                    error = (string.IsNullOrEmpty(html) ? "" : "【html=" + html + "】") + ex.Message
                };
            }

        }
    }
}
