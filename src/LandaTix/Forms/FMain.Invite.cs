/*
 * Builds the invitation from the cached session and Config, posts it with authorization, reads the
 * reply's code, and reports the outcome on the UI thread.
 */
using System;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 邀请同事：把同事（坐席ID）邀请进当前打开的访客会话（AppGlobal.CurrentSelected）。邀请经服务器发给同事，
        /// 会话的被邀请坐席（inviteoperatorids）随访客状态消息回来；页面得到发出与否的提示
        /// </summary>
        /// <param name="id">同事的坐席ID</param>
        public void InviteColleagueChat(string id)
        {
            try
            {
                SessionItem session = SessionCacheManager.GetSessionItem(AppGlobal.CurrentSelected);
                //没有打开的会话，无从邀请
                if (session == null) return;
                InviteColleagueMessage msg = new InviteColleagueMessage();
                msg.visitorid = session.visitorid;
                msg.sessionid = session.sessionid;
                // The sender is this operator's id as text; the receiver is the id exactly as the
                // page gave it.
                msg.sender = Config.OperatorID.ToString();
                msg.receiver = id;
                msg.nickname = Config.OperatorInfo.friendlyname;
                // Starts as error, so a non-OK status or a body that is not a JSON object counts
                // as a failed invitation.
                EnumErrorCode code = EnumErrorCode.error;
                HttpResult hr = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/invitecolleague", msg);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    JObject jo = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    if (jo != null)
                    {
                        // The code is read as an integer through Check_Int, and only a value that
                        // maps to EnumErrorCode.success counts as sent.
                        code = (EnumErrorCode)CheckData.Check_Int(jo[JSField.Code]);
                    }
                }
                // The tip is shown through InvokeOnUiThreadIfRequired, so this method can be
                // called from a thread other than the UI thread.
                this.InvokeOnUiThreadIfRequired(() =>
                {
                    LoadTip(code == EnumErrorCode.success ? "邀请已发送" : "邀请同事失败");
                });
            }
            catch (Exception ex)
            {
                // When anything throws, including the post itself, the only result is a log line
                // and the page gets no tip.
                LogHelper.Log("FMain.InviteColleagueChat:" + ex.ToString());
            }
        }
    }
}
