// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: what the server knows. Accounts, operators, roles, groups, dictionaries, fast replies,
// notices, leave messages and work orders come from data.json; operator sessions (sids), visitor chat
// sessions, the three message queues (chat / general / notice, each with its own sequence id) live in
// memory. Every answer is computed from these under one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        // EnumMsgType values (src/Enums/EnumMsgType.cs)
        const int VisitorMsg = 2, OperatorMsg = 3, OperatorStatus = 6, VisitorStatus = 7, NewSession = 8;
        const int UnreadNoti = 63, UntreatedLm = 64, UntreatedWo = 65;
        // EnumErrorCode values (src/HttpModule.cs)
        const int ParamError = 1001, AccountExpired = 1003, AccountInvalid = 1004, LoginNameInvalid = 1005,
            MaxOnline = 1006, PasswordError = 1007, ClientOffline = 1009, SidError = 1010, VisitorIdInvalid = 1011,
            OperatorStatusError = 1031, ForcedOffline = 1043;
        // the texts SynchData.bgw_RunWorkerCompleted compares
        const string TextElsewhere = "账号已在别处登录", TextExpired = "登录已过期，请重新登录", TextInvalid = "登录凭证无效";
        const int PollLimit = 100;

        public class OpSession
        {
            public string Sid;
            public int AccountId;
            public int OperatorId;
            public JObject Operator;
            public DateTime LoginTime;
            public DateTime LastSeen;
        }

        class Chat
        {
            public int AccountId;
            public string VisitorId;
            public string SessionId;
            public JObject Item;          // a SessionItem (src/Models/SessionItem.cs)
            public int Unread;            // visitor messages since the last operator reply
            public DateTime OperatorInputAt = DateTime.MinValue;
            public int OperatorInputBy;
        }

        class Queued
        {
            public long Seq;
            public int AccountId;
            public int TargetOp;          // 0: every operator of the account
            public int FromOp;            // the sender, who does not get his own message back
            public string VisitorId;
            public JObject Model;         // a MessageModel (src/Models/Message/MessageModel.cs)
        }

        readonly object gate = new object();
        readonly JObject data;
        readonly double timeoutMinutes;
        readonly Dictionary<string, OpSession> sids = new Dictionary<string, OpSession>();
        readonly Dictionary<string, string> endedSids = new Dictionary<string, string>();
        readonly Dictionary<string, int> pwdFailures = new Dictionary<string, int>();
        readonly Dictionary<int, int> opStatus = new Dictionary<int, int>();
        readonly Dictionary<string, Chat> chats = new Dictionary<string, Chat>();
        readonly List<Queued> chatQ = new List<Queued>(), generalQ = new List<Queued>(), noticeQ = new List<Queued>();
        long cseq, jseq, nseq;

        public Store(string path)
        {
            data = JObject.Parse(File.ReadAllText(path, Encoding.UTF8));
            timeoutMinutes = (double?)data["sessiontimeoutminutes"] ?? 30;
        }

        // ---------------------------------------------------------------- data.json helpers

        IEnumerable<JObject> Arr(string name)
        {
            JArray a = data[name] as JArray;
            if (a == null) data[name] = a = new JArray();
            return a.OfType<JObject>();
        }

        static bool InAccount(JObject o, int acc)
        {
            int a = (int?)o["accountid"] ?? 0;
            return a == 0 || a == acc;
        }

        JObject Account(int acc) { return Arr("accounts").FirstOrDefault(a => (int?)a["accountid"] == acc); }

        JObject Operator(int acc, string name)
        {
            return Arr("operators").FirstOrDefault(o => (int?)o["accountid"] == acc && string.Equals((string)o["operatorname"], name, StringComparison.OrdinalIgnoreCase));
        }

        static string Now(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        static long UnixMs(DateTime t) { return (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }

        public static string Md5(string s)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        /// <summary>The OperatorItem the client deserialises (src/Models/OperatorItem.cs): data.json's operator without its password.</summary>
        JObject OperatorItem(JObject op)
        {
            var item = (JObject)op.DeepClone();
            item.Remove("password");
            item.Remove("historypwd");
            int id = (int)op["id"];
            int status = opStatus.ContainsKey(id) ? opStatus[id] : 0;
            item["status"] = status;
            item["pc_online"] = status > 0 ? 1 : 0;
            item["m_online"] = 0;
            return item;
        }

        // ---------------------------------------------------------------- queues

        Queued Enqueue(List<Queued> q, ref long counter, int acc, int target, int fromOp, string visitorid, int msgtype, JObject content, string clientmsgid = null)
        {
            string msgid = Guid.NewGuid().ToString("N");
            var m = new Queued
            {
                Seq = ++counter, AccountId = acc, TargetOp = target, FromOp = fromOp, VisitorId = visitorid,
                Model = new JObject
                {
                    ["seqid"] = counter,
                    ["msgid"] = msgid,
                    ["clientmsgid"] = string.IsNullOrEmpty(clientmsgid) ? msgid : clientmsgid,
                    ["timestamp"] = UnixMs(DateTime.Now),
                    ["msgtype"] = msgtype,
                    ["contenttype"] = (int?)content["contenttype"] ?? 0,
                    ["content"] = content.ToString(Newtonsoft.Json.Formatting.None),
                    ["kind"] = 0,
                    ["flag"] = 0
                }
            };
            q.Add(m);
            return m;
        }

        void NoticeCounts(int acc, int target, params int[] kinds)
        {
            foreach (int kind in kinds)
                Enqueue(noticeQ, ref nseq, acc, target, 0, null, kind, new JObject { ["accountid"] = acc, ["operatorid"] = target });
        }

        /// <summary>OperatorStatusMessage (src/Models/Message/Notice) plus the fields FMain.On_OperatorStatusChanged reads.</summary>
        void NoticeOperatorStatus(int acc, JObject op, OpSession s)
        {
            int id = (int)op["id"];
            int status = opStatus.ContainsKey(id) ? opStatus[id] : 0;
            string login = s == null ? Now(DateTime.Now) : Now(s.LoginTime);
            Enqueue(noticeQ, ref nseq, acc, 0, 0, null, OperatorStatus, new JObject
            {
                ["operatorid"] = id, ["status"] = status, ["pc_online"] = status > 0 ? 1 : 0,
                ["pc_lastlogintime"] = login, ["pc_lastloginip"] = "127.0.0.1", ["pc_lastloginlocation"] = "",
                ["m_devicetype"] = 0, ["m_online"] = 0, ["m_lastlogintime"] = login, ["m_lastloginip"] = "", ["m_lastloginlocation"] = "",
                ["chatstatus"] = status, ["soundstatus"] = 0, ["visitormax"] = (int?)op["maxreception"] ?? 0,
                ["voicepopup"] = 0, ["voicestatus"] = 0, ["voicephone"] = ""
            });
        }

        List<Queued> Pick(List<Queued> q, OpSession s, long after)
        {
            return q.Where(m => m.Seq > after && m.AccountId == s.AccountId && m.FromOp != s.OperatorId
                && (m.TargetOp == 0 || m.TargetOp == s.OperatorId)).Take(PollLimit).ToList();
        }

        static long Next(List<Queued> picked, long counter)
        {
            // everything up to the counter was looked at unless the page was full
            return picked.Count == PollLimit ? picked[picked.Count - 1].Seq : counter;
        }

        // ---------------------------------------------------------------- sids

        void End(OpSession s, string reason)
        {
            LogLogout(s);
            sids.Remove(s.Sid);
            endedSids[s.Sid] = reason;
            if (!sids.Values.Any(o => o.OperatorId == s.OperatorId))
            {
                opStatus[s.OperatorId] = 0;
                NoticeOperatorStatus(s.AccountId, s.Operator, null);
            }
        }

        void ExpireIdle()
        {
            if (timeoutMinutes <= 0) return;
            DateTime limit = DateTime.Now.AddMinutes(-timeoutMinutes);
            foreach (OpSession s in sids.Values.Where(o => o.LastSeen < limit).ToList())
                End(s, "expired");
        }

        public OpSession Authenticate(string sid, out int code, out string text)
        {
            lock (gate)
            {
                code = 0;
                text = null;
                ExpireIdle();
                OpSession s;
                if (!string.IsNullOrEmpty(sid) && sids.TryGetValue(sid, out s))
                {
                    s.LastSeen = DateTime.Now;
                    return s;
                }
                string reason;
                if (!string.IsNullOrEmpty(sid) && endedSids.TryGetValue(sid, out reason))
                {
                    if (reason == "elsewhere") { code = ForcedOffline; text = TextElsewhere; }
                    else { code = ClientOffline; text = TextExpired; }
                }
                else { code = SidError; text = TextInvalid; }
                return null;
            }
        }

        /// <summary>POST /admin/expire {sid} or {accountid,name}: ends those sessions as expired (for tests).</summary>
        public JObject Expire(JToken body)
        {
            lock (gate)
            {
                string sid = Program.Str(body, "sid");
                int acc = (int?)(body as JObject)?["accountid"] ?? 0;
                string name = Program.Str(body, "name");
                var hit = sids.Values.Where(s => s.Sid == sid || (s.AccountId == acc && string.Equals((string)s.Operator["operatorname"], name, StringComparison.OrdinalIgnoreCase))).ToList();
                foreach (OpSession s in hit) End(s, "expired");
                return new JObject { ["ok"] = true, ["expired"] = new JArray(hit.Select(s => s.Sid)) };
            }
        }

        // ---------------------------------------------------------------- login

        /// <summary>GET /ds/query?name&amp;clientid&amp;accountid&amp;t — read by FLogin.doLogin as {fail, server: DSItem}.</summary>
        public JObject DsQuery(string accountid)
        {
            lock (gate)
            {
                int acc;
                if (!int.TryParse(accountid, out acc) || Account(acc) == null)
                    return new JObject { ["fail"] = true, ["error"] = "account_invalid" };
                JObject ds = data["ds"] as JObject ?? new JObject();
                string host = (string)ds["host"];
                if (string.IsNullOrEmpty(host)) host = "127.0.0.1";
                return new JObject
                {
                    ["fail"] = false,
                    ["server"] = new JObject
                    {
                        ["a"] = acc, ["accountid"] = acc, ["host"] = host,
                        ["clienthost"] = (string)ds["clienthost"] ?? "", ["statichost"] = (string)ds["statichost"] ?? "",
                        ["apihost"] = (string)ds["apihost"] ?? "", ["updateurl"] = (string)ds["updateurl"] ?? "",
                        ["ssl"] = (int?)ds["ssl"] ?? 0, ["createtime"] = Now(DateTime.Now)
                    }
                };
            }
        }

        /// <summary>POST /login {accountid,name,password(md5 hex),status,clientid,mac,version} — read by FLogin.doLogin.</summary>
        public JObject Login(JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                int acc = b == null ? 0 : (int?)b["accountid"] ?? 0;
                string name = Program.Str(b, "name");
                string pwd = Program.Str(b, "password");
                int status = b == null ? 1 : (int?)b["status"] ?? 1;
                if (acc <= 0 || string.IsNullOrEmpty(name) || pwd == null)
                    return new JObject { ["error"] = ParamError, ["description"] = "accountid, name and password are required" };

                JObject account = Account(acc);
                if (account == null) return new JObject { ["error"] = AccountInvalid, ["description"] = "" };
                DateTime expire;
                if (DateTime.TryParse((string)account["expiretime"], CultureInfo.InvariantCulture, DateTimeStyles.None, out expire) && expire < DateTime.Now)
                    return new JObject { ["error"] = AccountExpired, ["description"] = "" };
                JObject op = Operator(acc, name);
                if (op == null) return new JObject { ["error"] = LoginNameInvalid, ["description"] = "" };

                string key = acc + "/" + name.ToLowerInvariant();
                string md5 = Md5((string)op["password"] ?? "");
                if (!string.Equals(pwd, md5, StringComparison.OrdinalIgnoreCase))
                {
                    int count;
                    pwdFailures.TryGetValue(key, out count);
                    pwdFailures[key] = ++count;
                    return new JObject { ["error"] = PasswordError, ["description"] = count.ToString(CultureInfo.InvariantCulture) };
                }
                pwdFailures.Remove(key);

                ExpireIdle();
                int opid = (int)op["id"];
                int maxonline = (int?)account["maxonline"] ?? 0;
                if (maxonline > 0 && sids.Values.Count(s => s.AccountId == acc && s.OperatorId != opid) >= maxonline)
                    return new JObject { ["error"] = MaxOnline, ["description"] = maxonline.ToString(CultureInfo.InvariantCulture) };
                // one sid per operator: a new login ends the older one as "logged in elsewhere"
                foreach (OpSession old in sids.Values.Where(s => s.OperatorId == opid).ToList())
                    End(old, "elsewhere");

                var session = new OpSession
                {
                    Sid = Guid.NewGuid().ToString("N"), AccountId = acc, OperatorId = opid, Operator = op,
                    LoginTime = DateTime.Now, LastSeen = DateTime.Now
                };
                sids[session.Sid] = session;
                LogLogin(session);
                LoginDevice(session, b);
                opStatus[opid] = status >= 1 && status <= 4 ? status : 1;
                NoticeOperatorStatus(acc, op, session);
                NoticeCounts(acc, opid, UnreadNoti, UntreatedLm, UntreatedWo);

                int roleid = (int?)op["roleid"] ?? 0;
                JObject role = Arr("roles").FirstOrDefault(r => (int?)r["id"] == roleid && InAccount(r, acc));
                return new JObject
                {
                    ["error"] = 0,
                    ["data"] = new JObject
                    {
                        ["sid"] = session.Sid,
                        ["permission"] = (long?)account["permission"] ?? 0,
                        ["historypwd"] = (string)op["historypwd"] ?? "",
                        ["operator"] = OperatorItem(op),
                        ["permission_role"] = role == null ? 0 : (long?)role["permission"] ?? 0,
                        ["robotid"] = (int?)account["robotid"] ?? 0,
                        ["robotname"] = (string)account["robotname"] ?? "",
                        ["robotsignature"] = (string)account["robotsignature"] ?? "",
                        ["robotavatar"] = (string)account["robotavatar"] ?? "",
                        ["customerfields"] = (string)account["customerfields"] ?? "",
                        ["customerfollow"] = (string)account["customerfollow"] ?? "",
                        ["data_access_secret_enable"] = (int?)account["data_access_secret_enable"] ?? 0,
                        ["dataaccesssecret"] = (string)account["dataaccesssecret"] ?? "",
                        ["dataaccesspages"] = (string)account["dataaccesspages"] ?? "",
                        // what the client saves and sends back unchanged next time (FLogin compares it with the typed one)
                        ["savepwd"] = md5
                    }
                };
            }
        }

        /// <summary>POST /user/logout — FMain.GotoLogon reads errorcode.</summary>
        public JObject Logout(OpSession s)
        {
            lock (gate)
            {
                if (sids.ContainsKey(s.Sid)) End(s, "logout");
                return new JObject { ["errorcode"] = 0, ["errormsg"] = "" };
            }
        }

        /// <summary>POST /operators/resetstatus {status} — FMain.ReSetOperatorStatus reads errorcode; 1 online, 2 leave, 3 busy, 4 hide.</summary>
        public JObject ResetStatus(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                int status = b == null ? -1 : (int?)b["status"] ?? -1;
                if (status < 1 || status > 4)
                    return new JObject { ["errorcode"] = OperatorStatusError, ["errormsg"] = "status must be 1 (online), 2 (leave), 3 (busy) or 4 (hide)" };
                opStatus[s.OperatorId] = status;
                NoticeOperatorStatus(s.AccountId, s.Operator, s);
                return new JObject { ["errorcode"] = 0, ["errormsg"] = "", ["data"] = new JObject { ["operatorid"] = s.OperatorId, ["status"] = status } };
            }
        }

        /// <summary>POST /usr/GetAllStatus (JSMain.SkinListStatus.cs apiGetAllStatus): {code, data: each operator of the account with its status}.</summary>
        public JObject AllStatus(OpSession s)
        {
            lock (gate)
                return new JObject { ["code"] = 0, ["data"] = new JArray(Arr("operators").Where(o => InAccount(o, s.AccountId)).Select(o => new JObject
                {
                    ["operatorid"] = o["id"], ["operatorname"] = o["operatorname"], ["status"] = opStatus.ContainsKey((int)o["id"]) ? opStatus[(int)o["id"]] : 0
                })) };
        }

        // ---------------------------------------------------------------- polling

        /// <summary>POST /chat/chat.ashx {cseqid,jseqid,nseqid,sessionlist} — read by SynchData.bgw_DoWork.</summary>
        public JObject Poll(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                long c = b == null ? 0 : (long?)b["cseqid"] ?? 0;
                long j = b == null ? 0 : (long?)b["jseqid"] ?? 0;
                long n = b == null ? 0 : (long?)b["nseqid"] ?? 0;
                // the operator's input state: the visitor ids whose chat the operator is typing in
                foreach (string id in (Program.Str(b, "sessionlist") ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
                {
                    Chat chat = FindChat(s.AccountId, id);
                    if (chat != null) { chat.OperatorInputAt = DateTime.Now; chat.OperatorInputBy = s.OperatorId; }
                }
                List<Queued> cl = Pick(chatQ, s, c), gl = Pick(generalQ, s, j), nl = Pick(noticeQ, s, n);
                return new JObject
                {
                    ["code"] = 0,
                    ["data"] = new JObject
                    {
                        ["ticks"] = DateTime.Now.Ticks,
                        ["cseqid"] = Next(cl, cseq), ["jseqid"] = Next(gl, jseq), ["nseqid"] = Next(nl, nseq),
                        ["hasdata"] = cl.Count + gl.Count + nl.Count > 0 ? 1 : 0,
                        ["chatlist"] = new JArray(cl.Select(m => m.Model.DeepClone())),
                        ["generallist"] = new JArray(gl.Select(m => m.Model.DeepClone())),
                        ["noticelist"] = new JArray(nl.Select(m => m.Model.DeepClone()))
                    }
                };
            }
        }

        // ---------------------------------------------------------------- chats

        Chat FindChat(int acc, string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            Chat c;
            if (chats.TryGetValue(acc + "/" + id, out c)) return c;
            return chats.Values.FirstOrDefault(x => x.AccountId == acc && x.SessionId == id);
        }

        /// <summary>The online operator (status 1) of the account with the fewest chats, or 0 when none is online.</summary>
        int Route(int acc)
        {
            return sids.Values.Where(s => s.AccountId == acc && opStatus.ContainsKey(s.OperatorId) && opStatus[s.OperatorId] == 1)
                .Select(s => s.OperatorId).Distinct()
                .OrderBy(id => chats.Values.Count(c => c.AccountId == acc && (int)c.Item["currentoperatorid"] == id)).ThenBy(id => id)
                .FirstOrDefault();
        }

        JObject OperatorById(int opid)
        {
            return Arr("operators").FirstOrDefault(o => (int?)o["id"] == opid);
        }

        void QueueVisitorStatus(Chat chat)
        {
            JObject i = chat.Item;
            Enqueue(generalQ, ref jseq, chat.AccountId, 0, 0, chat.VisitorId, VisitorStatus, new JObject
            {
                ["visitorid"] = chat.VisitorId, ["sessionid"] = chat.SessionId, ["status"] = i["status"],
                ["currentoperatorid"] = i["currentoperatorid"], ["currentoperatorgid"] = i["currentoperatorgid"],
                ["lastchatoid"] = i["lastchatoid"], ["lastchatgid"] = i["lastchatgid"],
                ["chatoperatorids"] = i["chatoperatorids"], ["inviteoperatorids"] = i["inviteoperatorids"]
            });
        }

        void Assign(Chat chat, int opid)
        {
            JObject op = OperatorById(opid);
            int gid = op == null ? 0 : (int?)op["groupid"] ?? 0;
            JObject i = chat.Item;
            i["status"] = opid > 0 ? 3 : 2;   // EnumVisitorStatus: 2 wait, 3 chat
            i["currentoperatorid"] = opid;
            i["currentoperatorgid"] = gid;
            if (opid > 0)
            {
                i["lastchatoid"] = opid;
                i["lastchatgid"] = gid;
                var ids = ((string)i["chatoperatorids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!ids.Contains(opid.ToString())) ids.Add(opid.ToString());
                i["chatoperatorids"] = string.Join(",", ids);
            }
        }

        /// <summary>The chat message content: the TextMessage the client serialises (Conversation.BuildMessageItem) plus the keys MessageModel.BuildMessageItem reads.</summary>
        static JObject ChatContent(JObject extra, Chat chat, string sender, string receiver, string nickname, string text, int contenttype)
        {
            var c = extra == null ? new JObject() : (JObject)extra.DeepClone();
            c.Remove("sid");
            c["visitorid"] = chat.VisitorId;
            c["sessionid"] = chat.SessionId;
            c["contenttype"] = contenttype;
            c["sender"] = sender;
            c["receiver"] = receiver;
            c["nickname"] = nickname;
            if (c["avatar"] == null) c["avatar"] = "";
            if (text != null) c["content"] = text;
            if (c["interrupt"] == null) c["interrupt"] = 0;
            if (c["shielded"] == null) c["shielded"] = 0;
            if (c["isnote"] == null) c["isnote"] = 0;
            c["sessionId"] = chat.SessionId;
            c["visitorId"] = chat.VisitorId;
            c["from"] = sender;
            c["to"] = receiver;
            return c;
        }

        /// <summary>POST /visitor/send {visitorid,name,text[,accountid][,source: the channel]} — the web chat widget's send.</summary>
        public JObject VisitorSend(JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                string vid = Program.Str(b, "visitorid");
                string text = Program.Str(b, "text");
                string name = Program.Str(b, "name");
                int acc = b == null ? 0 : (int?)b["accountid"] ?? 0;
                if (acc == 0) acc = (int?)data["defaultaccountid"] ?? 0;
                if (string.IsNullOrEmpty(vid) || text == null)
                    return new JObject { ["ok"] = false, ["error"] = "visitorid and text are required" };
                if (Account(acc) == null)
                    return new JObject { ["ok"] = false, ["error"] = "unknown accountid " + acc };
                if (string.IsNullOrEmpty(name)) name = vid;

                DateTime now = DateTime.Now;
                Chat chat = FindChat(acc, vid);
                if (chat != null && (int?)chat.Item["isblack"] == 1)
                    return new JObject { ["ok"] = false, ["error"] = "visitor " + vid + " is blacklisted" };
                bool isNew = chat == null;
                if (isNew)
                {
                    chat = new Chat { AccountId = acc, VisitorId = vid, SessionId = Guid.NewGuid().ToString("N") };
                    chat.Item = new JObject
                    {
                        ["visitorid"] = vid, ["sessionid"] = chat.SessionId, ["nickname"] = name, ["remark"] = "", ["avatar"] = "",
                        ["createtime"] = Now(now), ["firstvisittime"] = Now(now), ["lastvisittime"] = Now(now), ["visittimes"] = 1,
                        ["chatstarttime"] = Now(now), ["accessway"] = 1, ["chatdevice"] = 0, ["initiator"] = 1, ["receiver"] = 2,
                        ["ip"] = "127.0.0.1", ["status"] = 2, ["currentoperatorid"] = 0, ["currentoperatorgid"] = 0,
                        ["lastchatoid"] = 0, ["lastchatgid"] = 0, ["chatoperatorids"] = "", ["inviteoperatorids"] = "",
                        ["evaluateid"] = -1, ["vcount"] = 0, ["ocount"] = 0, ["waitreply"] = 0, ["unread"] = 0, ["istop"] = 0, ["address"] = "",
                        ["source"] = (int?)b["source"] ?? 0
                    };
                    Assign(chat, Route(acc));
                    chats[acc + "/" + vid] = chat;
                    Enqueue(generalQ, ref jseq, acc, 0, 0, vid, NewSession, new JObject
                    {
                        ["visitorid"] = vid, ["sessionid"] = chat.SessionId, ["session"] = chat.Item.DeepClone()
                    });
                    QueueVisitorStatus(chat);
                }
                int opid = (int)chat.Item["currentoperatorid"];
                Queued m = Enqueue(chatQ, ref cseq, acc, 0, 0, vid, VisitorMsg,
                    ChatContent(null, chat, vid, opid > 0 ? opid.ToString() : "", name, text, 0));
                chat.Unread++;
                chat.Item["lastmsg"] = text;
                chat.Item["lastmsgtime"] = Now(now);
                chat.Item["lastreceivemsgtime"] = Now(now);
                chat.Item["vcount"] = (int)chat.Item["vcount"] + 1;
                chat.Item["waitreply"] = 2;
                chat.Item["unread"] = chat.Unread;
                NoticeCounts(acc, 0, UnreadNoti);
                return new JObject
                {
                    ["ok"] = true, ["accountid"] = acc, ["visitorid"] = vid, ["sessionid"] = chat.SessionId,
                    ["msgid"] = m.Model["msgid"], ["seqid"] = m.Seq, ["newsession"] = isNew, ["operatorid"] = opid
                };
            }
        }

        /// <summary>POST /chat/send {visitorid, clientmsgid, content|text, contenttype, ...}, and /InterfaceForChat/SendText.ashx which names the visitor taskid — the operator's message to a visitor; JSMain reads {code}.</summary>
        public JObject OperatorSend(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                Chat chat = FindChat(s.AccountId, Program.Str(b, "visitorid") ?? Program.Str(b, "taskid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                string text = Program.Str(b, "content") ?? Program.Str(b, "text");
                int contenttype = b == null ? 0 : (int?)b["contenttype"] ?? (b["url"] != null ? 2 : 0);
                string nickname = (string)s.Operator["friendlyname"] ?? (string)s.Operator["operatorname"];
                JObject content = ChatContent(b, chat, s.OperatorId.ToString(), chat.VisitorId, nickname, text, contenttype);
                content["avatar"] = (string)s.Operator["avatar"] ?? "";
                Queued m = Enqueue(chatQ, ref cseq, s.AccountId, 0, s.OperatorId, chat.VisitorId, OperatorMsg, content, Program.Str(b, "clientmsgid"));

                DateTime now = DateTime.Now;
                if ((int)chat.Item["currentoperatorid"] == 0)
                {
                    Assign(chat, s.OperatorId);
                    QueueVisitorStatus(chat);
                }
                chat.Unread = 0;
                chat.OperatorInputAt = DateTime.MinValue;
                chat.Item["unread"] = 0;
                chat.Item["lastmsg"] = contenttype == 0 ? text : "[file]";
                chat.Item["lastmsgtime"] = Now(now);
                chat.Item["lastsendmsgtime"] = Now(now);
                chat.Item["ocount"] = (int)chat.Item["ocount"] + 1;
                chat.Item["waitreply"] = 1;
                NoticeCounts(s.AccountId, 0, UnreadNoti);
                return new JObject
                {
                    ["code"] = 0, ["msgid"] = m.Model["msgid"], ["clientmsgid"] = m.Model["clientmsgid"],
                    ["seqid"] = m.Seq, ["timestamp"] = m.Model["timestamp"]
                };
            }
        }

        /// <summary>GET /visitor/messages?visitorid=&amp;accountid=&amp;after= — what the operators sent to that visitor.</summary>
        public JObject VisitorMessages(string vid, string accountid, string after)
        {
            lock (gate)
            {
                int acc;
                if (!int.TryParse(accountid, out acc) || acc == 0) acc = (int?)data["defaultaccountid"] ?? 0;
                long from;
                long.TryParse(after, out from);
                Chat chat = FindChat(acc, vid);
                if (chat == null) return new JObject { ["ok"] = false, ["error"] = "unknown visitor " + vid };
                var list = chatQ.Where(m => m.AccountId == acc && m.VisitorId == chat.VisitorId && (int)m.Model["msgtype"] == OperatorMsg && m.Seq > from)
                    .Select(m =>
                    {
                        JObject c = JObject.Parse((string)m.Model["content"]);
                        return new JObject
                        {
                            ["seqid"] = m.Seq, ["msgid"] = m.Model["msgid"], ["clientmsgid"] = m.Model["clientmsgid"],
                            ["operatorid"] = m.FromOp, ["nickname"] = c["nickname"], ["contenttype"] = m.Model["contenttype"],
                            ["text"] = c["content"], ["timestamp"] = m.Model["timestamp"], ["content"] = c
                        };
                    });
                return new JObject
                {
                    ["ok"] = true, ["visitorid"] = chat.VisitorId, ["sessionid"] = chat.SessionId,
                    ["operatorid"] = chat.Item["currentoperatorid"],
                    ["operatorinputting"] = (DateTime.Now - chat.OperatorInputAt).TotalSeconds < 10,
                    ["messages"] = new JArray(list)
                };
            }
        }

        /// <summary>POST /visitor/leave {visitorid,name,text[,accountid]} — a visitor's leave message (untreated).</summary>
        public JObject VisitorLeave(JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                string vid = Program.Str(b, "visitorid");
                string text = Program.Str(b, "text");
                int acc = b == null ? 0 : (int?)b["accountid"] ?? 0;
                if (acc == 0) acc = (int?)data["defaultaccountid"] ?? 0;
                if (string.IsNullOrEmpty(vid) || text == null || Account(acc) == null)
                    return new JObject { ["ok"] = false, ["error"] = "visitorid, text and a known accountid are required" };
                Arr("leavemessages");
                JArray leaves = (JArray)data["leavemessages"];
                int id = leaves.OfType<JObject>().Select(x => (int?)x["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                leaves.Add(new JObject
                {
                    ["id"] = id, ["accountid"] = acc, ["visitorid"] = vid, ["name"] = Program.Str(b, "name") ?? vid,
                    ["content"] = text, ["status"] = 0, ["createtime"] = Now(DateTime.Now)
                });
                NoticeCounts(acc, 0, UntreatedLm);
                return new JObject { ["ok"] = true, ["id"] = id, ["untreated"] = leaves.OfType<JObject>().Count(x => (int?)x["accountid"] == acc && (int?)x["status"] == 0) };
            }
        }

        // ---------------------------------------------------------------- /Api/... (ErrorCode + Data)

        public JObject Notices(OpSession s)
        {
            lock (gate)
            {
                var list = Arr("notices").Where(n => InAccount(n, s.AccountId)).ToList();
                return new JObject { ["TotalCount"] = list.Count, ["Data"] = new JArray(list.Select(n => n.DeepClone())) };
            }
        }

        public JObject Dicts(OpSession s, JToken body)
        {
            lock (gate)
            {
                var kinds = (body as JArray)?.Select(t => (int?)t ?? 0).ToList();
                var list = Arr("dicts").Where(d => InAccount(d, s.AccountId) && (kinds == null || kinds.Contains((int?)d["pid"] ?? 0))).ToList();
                return new JObject { ["Dicts"] = new JArray(list.Select(d => d.DeepClone())) };
            }
        }

        public JObject FastReplies(OpSession s)
        {
            lock (gate)
            {
                return new JObject
                {
                    ["PersonalQuickReplies"] = new JArray(Arr("fastreplies").Where(f => (int?)f["ownerid"] == s.OperatorId).OrderBy(f => (int?)f["groupid"] ?? 0).ThenBy(f => (int?)f["seq"] ?? 0).Select(f => f.DeepClone())),
                    ["GroupNames"] = new JArray(Arr("fastreplygroups").Where(g => (int?)g["ownerid"] == s.OperatorId).OrderBy(g => (int?)g["seq"] ?? 0).Select(g => g.DeepClone()))
                };
            }
        }

        /// <summary>Chats of the operator (or waiting for anyone) with visitor messages not yet answered.</summary>
        public int UnreadSessionCount(OpSession s)
        {
            lock (gate)
                return chats.Values.Count(c => c.AccountId == s.AccountId && c.Unread > 0
                    && ((int)c.Item["currentoperatorid"] == s.OperatorId || (int)c.Item["currentoperatorid"] == 0));
        }

        public int UntreatedLeaveCount(OpSession s)
        {
            lock (gate)
                return Arr("leavemessages").Count(l => (int?)l["accountid"] == s.AccountId && ((int?)l["status"] ?? 0) == 0);
        }

        public int UntreatedWorkOrderCount(OpSession s)
        {
            lock (gate)
                return Arr("workorders").Count(w => (int?)w["accountid"] == s.AccountId && ((int?)w["state"] ?? 0) == 0
                    && (((int?)w["owneroid"] ?? 0) == 0 || (int?)w["owneroid"] == s.OperatorId));
        }

        public JObject ChatSession(OpSession s, string vid)
        {
            lock (gate)
            {
                Chat c = FindChat(s.AccountId, vid);
                return c == null ? null : (JObject)c.Item.DeepClone();
            }
        }

        /// <summary>Body: the chat ids (visitor or session ids) as a JSON array.</summary>
        public JObject ChatSessions(OpSession s, JArray ids)
        {
            lock (gate)
            {
                var list = (ids ?? new JArray()).Select(t => FindChat(s.AccountId, (string)t)).Where(c => c != null).Distinct().ToList();
                return new JObject { ["TotalCount"] = list.Count, ["Data"] = new JArray(list.Select(c => c.Item.DeepClone())) };
            }
        }

        /// <summary>{BeginCSeqId, MaxCSeqId, MaxCount}: chat messages after BeginCSeqId up to MaxCSeqId (0: no bound); MaxServerId 0 ends the client's paging.</summary>
        public JObject ChatMessages(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                long begin = b == null ? 0 : (long?)b["BeginCSeqId"] ?? 0;
                long max = b == null ? 0 : (long?)b["MaxCSeqId"] ?? 0;
                int count = b == null ? 500 : (int?)b["MaxCount"] ?? 500;
                if (count <= 0) count = 500;
                var all = chatQ.Where(m => m.AccountId == s.AccountId && m.Seq > begin && (max <= 0 || m.Seq <= max)).ToList();
                var page = all.Take(count).ToList();
                return new JObject
                {
                    ["TotalCount"] = page.Count,
                    ["Data"] = new JArray(page.Select(m => m.Model.DeepClone())),
                    ["MaxCSeqId"] = page.Count > 0 ? page[page.Count - 1].Seq : begin,
                    ["MaxServerId"] = all.Count > page.Count ? cseq : 0
                };
            }
        }

        // ---------------------------------------------------------------- opening and inviting (JSMain.cs, FMain.Invite.cs)

        const int InviteColleagueMsg = 56;   // EnumMsgType.invitecolleague

        /// <summary>POST /chat/invitecolleague {visitorid, sessionid, sender, receiver, nickname} (an InviteColleagueMessage) — FMain.InviteColleagueChat reads {code}.
        /// The colleague (receiver, an operator of the account other than the sender) joins the chat's inviteoperatorids, which every operator gets
        /// as a visitor status, and the invitation goes into his chat queue.</summary>
        public JObject InviteColleague(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                Chat chat = FindChat(s.AccountId, Program.Str(b, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                int colleague;
                int.TryParse(Program.Str(b, "receiver"), out colleague);
                JObject op = OperatorById(colleague);
                if (op == null || (int?)op["accountid"] != s.AccountId || colleague == s.OperatorId)
                    return new JObject { ["code"] = ParamError, ["error"] = "receiver must be another operator of the account" };
                var ids = ((string)chat.Item["inviteoperatorids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!ids.Contains(colleague.ToString())) ids.Add(colleague.ToString());
                chat.Item["inviteoperatorids"] = string.Join(",", ids);
                string nickname = (string)s.Operator["friendlyname"] ?? (string)s.Operator["operatorname"];
                Queued m = Enqueue(chatQ, ref cseq, s.AccountId, colleague, s.OperatorId, chat.VisitorId, InviteColleagueMsg,
                    ChatContent(b, chat, s.OperatorId.ToString(), colleague.ToString(), nickname, null, 0));
                QueueVisitorStatus(chat);
                return new JObject { ["code"] = 0, ["msgid"] = m.Model["msgid"], ["seqid"] = m.Seq, ["inviteoperatorids"] = chat.Item["inviteoperatorids"] };
            }
        }

        // ---------------------------------------------------------------- chat actions (JSMain.SendFileChat.cs, JSMain.MessageCrmHistory.cs: ChatAction, ChatAPI, ClientConfiguration)

        /// <summary>{code, session}: ChatAction.Post writes the session into the client's cache.</summary>
        JObject ChatReply(Chat chat)
        {
            return new JObject { ["code"] = 0, ["session"] = chat.Item.DeepClone() };
        }

        /// <summary>POST /chat/accept and /chat/direct {visitorid}: the operator takes the chat (status 3, chat); every operator gets the visitor status.</summary>
        public JObject TakeChat(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                Assign(chat, s.OperatorId);
                QueueVisitorStatus(chat);
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/reject {visitorid}: the operator gives the chat back (status 2, wait; refusetimes counted).</summary>
        public JObject RejectChat(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                Assign(chat, 0);
                chat.Item["refusetimes"] = ((int?)chat.Item["refusetimes"] ?? 0) + 1;
                QueueVisitorStatus(chat);
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/close {visitorid}: the chat ends (status 0, leave); the visitor sees it as ended.</summary>
        public JObject CloseChat(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                chat.Item["status"] = 0;
                chat.Item["currentoperatorid"] = 0;
                chat.Item["closedby"] = s.OperatorId;
                QueueVisitorStatus(chat);
                return ChatReply(chat);
            }
        }

        /// <summary>POST /chat/blacklist {visitorid, isblack}: the visitor's blacklist mark; while it is 1, /visitor/send refuses the visitor.</summary>
        public JObject Blacklist(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                int isblack;
                chat.Item["isblack"] = int.TryParse(Program.Str(body, "isblack"), out isblack) ? isblack : 1;
                return ChatReply(chat);
            }
        }

        Queued FindMessage(OpSession s, string id)
        {
            return chatQ.FirstOrDefault(m => m.AccountId == s.AccountId && ((string)m.Model["msgid"] == id || (string)m.Model["clientmsgid"] == id));
        }

        /// <summary>POST /chat/undo {visitorid, msgid}: the operator's own message is recalled (kept, marked undo, left out of /chat/messagehistory).</summary>
        public JObject UndoMessage(OpSession s, JToken body)
        {
            lock (gate)
            {
                Queued m = FindMessage(s, Program.Str(body, "msgid"));
                if (m == null || m.FromOp != s.OperatorId) return new JObject { ["code"] = ParamError, ["error"] = "no such message of this operator" };
                m.Model["undo"] = 1;
                return new JObject { ["code"] = 0, ["msgid"] = m.Model["msgid"] };
            }
        }

        /// <summary>POST /chat/resend {visitorid, msgid, clientmsgid, content, contenttype}: a message already stored (same clientmsgid) is answered as sent, else it is sent as new.</summary>
        public JObject ResendMessage(OpSession s, JToken body)
        {
            lock (gate)
            {
                Queued m = FindMessage(s, Program.Str(body, "clientmsgid"));
                if (m != null) return new JObject { ["code"] = 0, ["msgid"] = m.Model["msgid"], ["clientmsgid"] = m.Model["clientmsgid"], ["seqid"] = m.Seq };
                JObject b = (JObject)body.DeepClone();
                JObject c = null;
                try { c = JObject.Parse(Program.Str(b, "content") ?? ""); } catch (Newtonsoft.Json.JsonException) { }
                if (c != null && c["content"] != null) b["content"] = c["content"];
                return OperatorSend(s, b);
            }
        }

        /// <summary>POST /chat/messagehistory {visitorid, sid}: the chat's stored messages (MessageModel), oldest first, recalled ones left out; sid (a seqid) pages back: only those before it.</summary>
        public JObject MessageHistory(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat chat = FindChat(s.AccountId, Program.Str(body, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                long before;
                if (!long.TryParse(Program.Str(body, "sid"), out before) || before <= 0) before = long.MaxValue;
                var list = chatQ.Where(m => m.AccountId == s.AccountId && m.VisitorId == chat.VisitorId && m.Seq < before && m.Model["undo"] == null
                        && ((int)m.Model["msgtype"] == VisitorMsg || (int)m.Model["msgtype"] == OperatorMsg))
                    .Reverse().Take(20).Reverse();
                return new JObject { ["code"] = 0, ["data"] = new JArray(list.Select(m => m.Model.DeepClone())) };
            }
        }

        // ---------------------------------------------------------------- chat history (JSMain.RobotDicts.cs, JSMain.HistoryChats.cs, JSMain.DeleteSession.cs)

        /// <summary>A ChatSessionItem (src/Models/ChatSessionItem.cs) for a stored chat.</summary>
        static JObject HistoryItem(Chat c)
        {
            JObject i = c.Item;
            return new JObject
            {
                ["visitorid"] = c.VisitorId, ["sessionid"] = c.SessionId, ["createtime"] = i["chatstarttime"] ?? i["createtime"],
                ["evaluateid"] = i["evaluateid"] ?? 0, ["evaluateremark"] = i["evaluateremark"] ?? ""
            };
        }

        /// <summary>{VisitorId, PageIndex, PageSize} → {TotalCount, Data}: this page; SynchCommonData asks for the next page while TotalCount reaches PageSize.</summary>
        static JObject Page<T>(List<T> all, JToken body, Func<T, JToken> map)
        {
            JObject b = body as JObject;
            int index = Math.Max(1, b == null ? 1 : (int?)b["PageIndex"] ?? 1);
            int size = b == null ? 50 : (int?)b["PageSize"] ?? 50;
            if (size <= 0) size = 50;
            var page = all.Skip((index - 1) * size).Take(size).ToList();
            return new JObject { ["TotalCount"] = page.Count, ["Data"] = new JArray(page.Select(map)) };
        }

        List<Chat> VisitorChats(OpSession s, string vid)
        {
            return chats.Values.Where(c => c.AccountId == s.AccountId && c.VisitorId == vid).ToList();
        }

        public JObject HistorySessions(OpSession s, JToken body)
        {
            lock (gate)
                return Page(VisitorChats(s, Program.Str(body, "VisitorId")), body, HistoryItem);
        }

        public JObject HistorySession(OpSession s, string vid, string sessionid)
        {
            lock (gate)
            {
                Chat c = VisitorChats(s, vid).FirstOrDefault(x => x.SessionId == sessionid);
                return c == null ? null : HistoryItem(c);
            }
        }

        /// <summary>ChatMessageItems (src/Models/ChatMessageItem.cs): what the visitor and the operators said in the visitor's chats.</summary>
        public JObject HistoryMessages(OpSession s, JToken body)
        {
            lock (gate)
            {
                string vid = Program.Str(body, "VisitorId");
                var list = chatQ.Where(m => m.AccountId == s.AccountId && m.VisitorId == vid && ((int)m.Model["msgtype"] == VisitorMsg || (int)m.Model["msgtype"] == OperatorMsg))
                    .GroupBy(m => (string)m.Model["msgid"]).Select(g => g.First()).ToList();
                return Page(list, body, m =>
                {
                    JObject c = JObject.Parse((string)m.Model["content"]);
                    return new JObject
                    {
                        ["id"] = m.Seq, ["sessionid"] = c["sessionid"], ["visitorid"] = vid, ["msgid"] = m.Model["msgid"],
                        ["content"] = m.Model["content"], ["msgtype"] = m.Model["msgtype"], ["contenttype"] = m.Model["contenttype"],
                        ["createtime"] = Now(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)m.Model["timestamp"]).ToLocalTime()),
                        ["sender"] = c["sender"], ["receiver"] = c["receiver"]
                    };
                });
            }
        }

        /// <summary>Page visits are not kept: an empty list.</summary>
        public JObject HistoryTracks(OpSession s, JToken body)
        {
            return Page(new List<JObject>(), body, t => t);
        }

        /// <summary>POST /chathistory/EndSession {visitorid, sessionid, evaluateid, evaluateremark} → {code, data: the session}.</summary>
        public JObject EndSession(OpSession s, JToken body)
        {
            lock (gate)
            {
                Chat c = VisitorChats(s, Program.Str(body, "visitorid")).FirstOrDefault(x => x.SessionId == Program.Str(body, "sessionid"));
                if (c == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                c.Item["evaluateid"] = (int?)body["evaluateid"] ?? 0;
                c.Item["evaluateremark"] = Program.Str(body, "evaluateremark") ?? "";
                return new JObject { ["code"] = 0, ["data"] = HistoryItem(c) };
            }
        }

        /// <summary>POST /sessionlist/DeleteSession {visitorid} → {code, data: {visitorid, sessionid}}: the chat is forgotten.</summary>
        public JObject DeleteSession(OpSession s, JToken body)
        {
            lock (gate)
            {
                string vid = Program.Str(body, "visitorid");
                Chat c = VisitorChats(s, vid).FirstOrDefault();
                if (c == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                chats.Remove(chats.First(kv => kv.Value == c).Key);
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["visitorid"] = vid, ["sessionid"] = c.SessionId } };
            }
        }
    }
}
