// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: the transfer, join, session history and message-cache endpoints (JSMain.SendFileChat.cs through
// ChatAction/CEFMgr, JSMain.SessionTransfer.cs, JSMain.MessageCache.cs).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        const int OperatorTransferChat = 11, TransferOut = 40;   // EnumMsgType

        /// <summary>POST /chat/transfer, /chat/turnout, /smsg/transfersession {visitorid, opid, targetid, remark} → {code, session}.
        /// opid is the operator the chat goes to; targetid his account (0: this one). Within the account the chat is his
        /// (status chat) and he gets a transfer message (EnumMsgType.operatortransferchat); to another account the chat
        /// ends here and starts there as his new session, with a transfer-out message. Every operator gets the visitor status.</summary>
        public JObject Transfer(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                Chat chat = FindChat(s.AccountId, Program.Str(b, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                int opid, acc;
                int.TryParse(Program.Str(b, "opid"), out opid);
                int.TryParse(Program.Str(b, "targetid"), out acc);
                if (acc == 0) acc = s.AccountId;
                JObject op = OperatorById(opid);
                if (op == null || (int?)op["accountid"] != acc || opid == s.OperatorId)
                    return new JObject { ["code"] = ParamError, ["error"] = "opid must be another operator of the target account" };
                string nickname = (string)s.Operator["friendlyname"] ?? (string)s.Operator["operatorname"];
                var extra = new JObject { ["remark"] = Program.Str(b, "remark") ?? "", ["targetname"] = (string)op["friendlyname"] ?? (string)op["operatorname"] };
                if (acc == s.AccountId)
                {
                    Assign(chat, opid);
                    Enqueue(chatQ, ref cseq, acc, opid, s.OperatorId, chat.VisitorId, OperatorTransferChat,
                        ChatContent(extra, chat, s.OperatorId.ToString(), opid.ToString(), nickname, null, 0));
                    QueueVisitorStatus(chat);
                    return ChatReply(chat);
                }
                var moved = new Chat { AccountId = acc, VisitorId = chat.VisitorId, SessionId = Guid.NewGuid().ToString("N"), Item = (JObject)chat.Item.DeepClone() };
                moved.Item["sessionid"] = moved.SessionId;
                moved.Item["chatoperatorids"] = "";
                moved.Item["inviteoperatorids"] = "";
                Assign(moved, opid);
                chats[acc + "/" + moved.VisitorId] = moved;
                Enqueue(generalQ, ref jseq, acc, 0, 0, moved.VisitorId, NewSession, new JObject
                {
                    ["visitorid"] = moved.VisitorId, ["sessionid"] = moved.SessionId, ["session"] = moved.Item.DeepClone()
                });
                QueueVisitorStatus(moved);
                extra["targetaccountid"] = acc;
                extra["targetgroupid"] = moved.Item["currentoperatorgid"];
                extra["targetoperatorid"] = opid;
                Enqueue(chatQ, ref cseq, acc, opid, s.OperatorId, moved.VisitorId, TransferOut,
                    ChatContent(extra, moved, s.OperatorId.ToString(), opid.ToString(), nickname, null, 0));
                chat.Item["status"] = 0;
                chat.Item["currentoperatorid"] = 0;
                QueueVisitorStatus(chat);
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/transferoutobjects {targetid} → {code, data}: the operators (OperatorItem) of account targetid.</summary>
        public JObject TransferOutObjects(OpSession s, JToken body)
        {
            lock (gate)
            {
                int acc;
                int.TryParse(Program.Str(body, "targetid"), out acc);
                if (Account(acc) == null) return new JObject { ["code"] = AccountInvalid, ["error"] = "account_invalid" };
                return new JObject { ["code"] = 0, ["data"] = new JArray(Arr("operators").Where(o => (int?)o["accountid"] == acc).Select(OperatorItem)) };
            }
        }

        /// <summary>POST /smsg/gethistory {targetid} → {code, data: {history}}: the chat's stored messages (MessageModel), oldest first, recalled ones left out.</summary>
        public JObject SessionHistory(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "targetid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                var list = chatQ.Where(m => m.AccountId == s.AccountId && m.VisitorId == chat.VisitorId && m.Model["undo"] == null
                    && ((int)m.Model["msgtype"] == VisitorMsg || (int)m.Model["msgtype"] == OperatorMsg));
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["history"] = new JArray(list.Select(m => m.Model.DeepClone())) } };
            }
        }

        /// <summary>POST /chatopt/GetDownloadUrl {visitorid, sessionid, msgid, seqid} → {errcode, errmsg, data: {msgid, seqid, url}}: the stored message of that visitor, its file address if it has one.</summary>
        public JObject DownloadUrl(OpSession s, JToken body)
        {
            lock (gate)
            {
                Queued m = FindMessage(s, Program.Str(body, "msgid"));
                if (m == null || m.VisitorId != Program.Str(body, "visitorid"))
                    return new JObject { ["errcode"] = ParamError, ["errmsg"] = "no such message of this visitor" };
                JObject c = JObject.Parse((string)m.Model["content"]);
                return new JObject { ["errcode"] = 0, ["errmsg"] = "", ["data"] = new JObject { ["msgid"] = m.Model["msgid"], ["seqid"] = m.Seq, ["url"] = (string)c["url"] ?? "" } };
            }
        }
    }
}
