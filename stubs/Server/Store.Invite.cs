// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: joining, inviting and online/offline (JSMain.Connect.cs Connect/Connect_NEW,
// ChatAPI.InviteChat/FastInviteChat, InvitePublicChatEvent, JSMain.HistorySessions.cs ChangeState): {code, ...}.
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>POST /chat/fetchsession {accessway, visitorid} and /chat/fetchsession_new {…, opid, remark}: the chat goes to opid
        /// (or the caller) as a chat (status 3), remark kept; every operator gets the visitor status. Reply {code, session}.</summary>
        public JObject FetchSession(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                int opid;
                if (!int.TryParse(Program.Str(body, "opid"), out opid) || opid <= 0) opid = s.OperatorId;
                JObject op = OperatorById(opid);
                if (op == null || (int?)op["accountid"] != s.AccountId)
                    return new JObject { ["code"] = ParamError, ["error"] = "opid must be an operator of the account" };
                Assign(chat, opid);
                string remark = Program.Str(body, "remark");
                if (remark != null) chat.Item["remark"] = remark;
                QueueVisitorStatus(chat);
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/invite {visitorid, operatorid}, /chat/fastinvite and /chat/invitepublicchat (the page's invitation, with visitorid):
        /// the visitor's chat is marked invited by the operator (invited, invitetimes + 1, initiator operator) and taken by him; a fast
        /// invitation's text (content or text) is sent to the visitor as the operator's message. Reply {code, session}.</summary>
        public JObject Invite(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                chat.Item["invited"] = 1;
                chat.Item["invitetimes"] = ((int?)chat.Item["invitetimes"] ?? 0) + 1;
                chat.Item["initiator"] = 2;   // 客服
                chat.Item["receiver"] = 1;    // 访客
                Assign(chat, s.OperatorId);
                QueueVisitorStatus(chat);
                if (Program.Str(body, "content") != null || Program.Str(body, "text") != null)
                {
                    JObject sent = OperatorSend(s, body);
                    if ((int)sent["code"] != 0) return sent;
                }
                return ChatReply(chat);
            }
        }

        /// <summary>POST /api/session/online and /api/session/offline {oido, visitorid, openid}: the chat's state (1 online, 0 offline) and
        /// oido, the operator it is online with. Reply {code, session}.</summary>
        public JObject SessionState(OpSession s, JToken body, int state)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                chat.Item["state"] = state;
                chat.Item["oido"] = state == 1 ? s.OperatorId : 0;
                return ChatReply(chat);
            }
        }
    }
}
