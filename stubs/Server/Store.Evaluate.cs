// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: service evaluation (JSMain.SendFileChat.cs inviteScore/evaluateChat, JSMain.MessageCrmHistory.cs chatEvaluate):
// the invitation to rate and the rating are kept on the visitor's chat; each answer is the chat's session.
using System;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>POST /chat/invitescore {visitorid}: the operator invites the visitor to rate; the chat keeps who invited and when, and how often.</summary>
        public JObject InviteScore(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                chat.Item["invitescoreoid"] = s.OperatorId;
                chat.Item["invitescoretime"] = Now(DateTime.Now);
                chat.Item["invitescoretimes"] = ((int?)chat.Item["invitescoretimes"] ?? 0) + 1;
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/evaluate {visitorid, evaluateid, evaluateremark}: the chat's rating (evaluateid -1 is unrated), kept with the session and its history.</summary>
        public JObject Evaluate(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                int evaluateid;
                if (!int.TryParse(Program.Str(body, "evaluateid"), out evaluateid))
                    return new JObject { ["code"] = ParamError, ["error"] = "evaluateid is required" };
                chat.Item["evaluateid"] = evaluateid;
                chat.Item["evaluateremark"] = Program.Str(body, "evaluateremark") ?? "";
                chat.Item["evaluateoid"] = s.OperatorId;
                return ChatReply(chat);
            }
        }
    }
}
