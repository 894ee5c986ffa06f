// Stand-in for the vendor's HTTP server: customers, CRM, CRM tokens and leave messages.
// A customer record is kept per visitor of the account (CustomerItem fields, src/Models/
// CustomerItem.cs); every read and save path reads and merges into the same record: the chat's
// /Api/WxClient/GetCustomer and SaveCustomer (SynchCommonData, SaveCRMInfoEvent), JSMain.CustomerCrm.cs's
// /wx_api/javascript/query_visitor_info and update_visitor_info, CEFMgr's and the CRM page's /crm/*
// (src/Dispose/Crm*.cs) with the follow-ups. A visitor without a record reads as its chat's session.
// The CRM token (JSMain.JS_Tokens.cs) is issued per operator and a refresh must name the current one.
// Leave messages are data.json's "leavemessages"; a change tells the operators to fetch the untreated
// count again.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        const int AuthorizeError = 1013;
        static readonly string[] CustomerFields = { "name", "nickname", "sex", "accessway", "appid", "appname", "openid", "headimgurl",
            "tel", "email", "qq", "weixin", "address", "company", "level", "source", "tags", "remark", "owneroid", "ownergid" };

        readonly Dictionary<string, JObject> customers = new Dictionary<string, JObject>();
        readonly List<JObject> follows = new List<JObject>();
        readonly Dictionary<int, string> crmTokens = new Dictionary<int, string>();

        /// <summary>A body posted as a JSON text (HttpPost_WithAuth of a string) read as the JSON it holds.</summary>
        static JToken Unwrap(JToken body)
        {
            if (body == null || body.Type != JTokenType.String) return body;
            string text = ((string)body).Trim();
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        static JObject Code(int code, string key, JToken value)
        {
            var o = new JObject { ["code"] = code };
            if (key != null) o[key] = value;
            return o;
        }

        /// <summary>The visitor's stored record, else one made from its chat (not stored), else null.</summary>
        JObject Customer(OpSession s, string vid, bool create)
        {
            if (string.IsNullOrEmpty(vid)) return null;
            JObject c;
            if (customers.TryGetValue(s.AccountId + "/" + vid, out c)) return c;
            Chat chat = FindChat(s.AccountId, vid);
            if (chat == null && !create) return null;
            c = new JObject { ["visitorid"] = vid, ["owneroid"] = s.OperatorId, ["ownergid"] = (int?)s.Operator["groupid"] ?? 0, ["creatorid"] = s.OperatorId, ["createtime"] = Now(DateTime.Now) };
            if (chat != null)
                foreach (string f in new[] { "nickname", "sex", "accessway", "appid", "appname", "openid", "headimgurl" })
                    if (chat.Item[f] != null) c[f] = chat.Item[f].DeepClone();
            c["name"] = chat == null ? vid : (string)chat.Item["remark"] ?? (string)chat.Item["nickname"] ?? vid;
            if (create) customers[s.AccountId + "/" + vid] = c;
            return c;
        }

        /// <summary>The sent fields merged into the visitor's record (created when new); null without a visitor.</summary>
        JObject SaveCustomer(OpSession s, JToken b, string vid)
        {
            JObject c = Customer(s, vid, true);
            if (c == null) return null;
            foreach (string f in CustomerFields)
                if (b is JObject && b[f] != null) c[f] = b[f].DeepClone();
            c["updateby"] = s.OperatorId;
            c["updatetime"] = Now(DateTime.Now);
            return c;
        }

        /// <summary>POST /Api/WxClient/GetCustomer {VisitorId} → Data: the customer; an unknown visitor is visitorid_invalid.</summary>
        public JObject CustomerGet(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject c = Customer(s, Program.Str(body, "VisitorId") ?? Program.Str(body, "visitorid"), false);
                return c == null ? Program.Fail("ErrorCode", VisitorIdInvalid, "visitorid_invalid") : Program.Ok(c.DeepClone());
            }
        }

        /// <summary>POST /Api/WxClient/SaveCustomer {visitorid, …fields} → Data: the record as saved.</summary>
        public JObject CustomerSave(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject c = SaveCustomer(s, body, Program.Str(body, "visitorid"));
                return c == null ? Program.Fail("ErrorCode", VisitorIdInvalid, "visitorid is required") : Program.Ok(c.DeepClone());
            }
        }

        /// <summary>
        /// The {code, …} paths: /wx_api/javascript/query_visitor_info {visitorid} → {code, customers} (no key when
        /// there is no record); update_visitor_info {customer_info: visitorid, …fields}; /crm/getcustomer {visitorid}
        /// → {code, customer, follows}; /crm/savecustomer, /crm/singleupdate {visitorid, …} → {code, customer};
        /// /crm/addcustomer {name, …[, visitorid]} → {code, customer}; /crm/batchupdate [{visitorid, …}, …] → {code, count};
        /// /crm/customers → {code, data, count}; /crm/addfollow {visitorid, content} → {code, data};
        /// /crm/resource → {code, data: {fields, operators, groups}}.
        /// </summary>
        public JObject Crm(OpSession s, string action, JToken json)
        {
            lock (gate)
            {
                JToken b = Unwrap(json);
                string vid = Program.Str(b, "visitorid");
                JObject c;
                switch (action)
                {
                    case "query_visitor_info":
                        customers.TryGetValue(s.AccountId + "/" + vid, out c);
                        return c == null ? Code(0, null, null) : Code(0, "customers", c.DeepClone());
                    case "update_visitor_info":
                        c = SaveCustomer(s, b, Program.Str(b, "customer_info"));
                        return c == null ? Code(VisitorIdInvalid, "error", "customer_info is required") : Code(0, "customers", c.DeepClone());
                    case "getcustomer":
                        c = Customer(s, vid, false);
                        if (c == null) return Code(VisitorIdInvalid, "error", "visitorid_invalid");
                        JObject one = (JObject)c.DeepClone();
                        one["follows"] = new JArray(follows.Where(f => (int)f["accountid"] == s.AccountId && (string)f["visitorid"] == vid).Select(f => f.DeepClone()));
                        return Code(0, "customer", one);
                    case "savecustomer":
                    case "singleupdate":
                        c = SaveCustomer(s, b, vid);
                        return c == null ? Code(VisitorIdInvalid, "error", "visitorid is required") : Code(0, "customer", c.DeepClone());
                    case "addcustomer":
                        if (string.IsNullOrWhiteSpace(Program.Str(b, "name"))) return Code(ParamError, "error", "name is required");
                        if (vid != null && customers.ContainsKey(s.AccountId + "/" + vid)) return Code(ParamError, "error", "customer exists");
                        vid = vid ?? "crm" + (customers.Count + 1);
                        return Code(0, "customer", SaveCustomer(s, b, vid).DeepClone());
                    case "batchupdate":
                        var list = (b as JArray ?? b?["customers"] as JArray)?.OfType<JObject>().Where(o => Program.Str(o, "visitorid") != null).ToList();
                        if (list == null || list.Count == 0) return Code(ParamError, "error", "a list of customers with visitorid is required");
                        foreach (JObject o in list) SaveCustomer(s, o, Program.Str(o, "visitorid"));
                        return Code(0, "count", list.Count);
                    case "customers":
                        var mine = customers.Where(p => p.Key.StartsWith(s.AccountId + "/")).Select(p => p.Value.DeepClone()).ToList();
                        return new JObject { ["code"] = 0, ["data"] = new JArray(mine), ["count"] = mine.Count };
                    case "addfollow":
                        if (Customer(s, vid, false) == null) return Code(VisitorIdInvalid, "error", "visitorid_invalid");
                        if (string.IsNullOrWhiteSpace(Program.Str(b, "content"))) return Code(ParamError, "error", "content is required");
                        var follow = new JObject { ["id"] = follows.Count + 1, ["accountid"] = s.AccountId, ["visitorid"] = vid, ["content"] = Program.Str(b, "content"),
                            ["operatorid"] = s.OperatorId, ["createtime"] = Now(DateTime.Now) };
                        follows.Add(follow);
                        return Code(0, "data", follow.DeepClone());
                    case "resource":
                        return Code(0, "data", new JObject
                        {
                            ["fields"] = new JArray(CustomerFields),
                            ["operators"] = new JArray(Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).Select(o => new JObject { ["id"] = o["id"], ["name"] = o["friendlyname"] })),
                            ["groups"] = new JArray(Arr("groups").Where(g => InAccount(g, s.AccountId)).Select(g => g.DeepClone()))
                        });
                }
                return null;
            }
        }

        /// <summary>
        /// POST /Api/CRM/GetToken (any body, handed back as ErrorData) and /Api/CRM/RefreshToken {EmpID, CheckCode}:
        /// a new token for the operator and who he is, at the top level of the reply; a refresh that does not
        /// name the operator's current token is authorize_error, an empty body param_error.
        /// </summary>
        public JObject CrmToken(OpSession s, JToken json, bool refresh)
        {
            lock (gate)
            {
                JToken b = Unwrap(json);
                if (b == null) return Program.Fail("ErrorCode", ParamError, "param is required");
                string token;
                if (refresh && (Program.Str(b, "EmpID") != s.OperatorId.ToString() || !crmTokens.TryGetValue(s.OperatorId, out token) || Program.Str(b, "CheckCode") != token))
                    return Program.Fail("ErrorCode", AuthorizeError, "token invalid");
                crmTokens[s.OperatorId] = token = Guid.NewGuid().ToString("N");
                JObject group = Arr("groups").FirstOrDefault(g => (int?)g["id"] == (int?)s.Operator["groupid"]);
                DateTime now = DateTime.Now;
                return new JObject
                {
                    ["ErrorCode"] = 0, ["Message"] = "", ["CheckCode"] = token, ["CompanyName"] = Account(s.AccountId)?["name"],
                    ["EmpID"] = s.OperatorId.ToString(), ["EmpName"] = s.Operator["friendlyname"], ["EmpType"] = ((int?)s.Operator["isadmin"] ?? 0).ToString(),
                    ["MiChatUserName"] = s.Operator["operatorname"], ["MiChatPasswordOriginal"] = s.Operator["password"], ["OrgName"] = group?["name"],
                    ["TimeKey"] = now.Ticks.ToString(), ["TimeStamp"] = Now(now), ["ErrorData"] = b.DeepClone()
                };
            }
        }

        /// <summary>
        /// POST /leave/get {status, visitorid, page, size} → {code, data: the page, newest first, count, untreated};
        /// /leave/update {id, status[, remark]} → {code, data}; /leave/updateall {ids: "1,2"} (none: every untreated
        /// one) → {code, count}: handled (status 1).
        /// </summary>
        public JObject Leave(OpSession s, string action, JToken json)
        {
            lock (gate)
            {
                JToken b = Unwrap(json);
                var mine = Arr("leavemessages").Where(l => (int?)l["accountid"] == s.AccountId).ToList();
                switch (action)
                {
                    case "get":
                        string status = Program.Str(b, "status"), vid = Program.Str(b, "visitorid");
                        int size = Int(b, "size"), page = Math.Max(1, Int(b, "page"));
                        var list = mine.Where(l => (status == null || ((int?)l["status"] ?? 0).ToString() == status) && (vid == null || (string)l["visitorid"] == vid))
                            .OrderByDescending(l => (int)l["id"]).ToList();
                        return new JObject
                        {
                            ["code"] = 0, ["data"] = new JArray((size > 0 ? list.Skip((page - 1) * size).Take(size) : list).Select(l => l.DeepClone())),
                            ["count"] = list.Count, ["untreated"] = mine.Count(l => ((int?)l["status"] ?? 0) == 0)
                        };
                    case "update":
                        JObject leave = mine.FirstOrDefault(l => (int?)l["id"] == Int(b, "id"));
                        if (leave == null) return Code(ParamError, "error", "no such leave message");
                        leave["status"] = Int(b, "status");
                        if (Program.Str(b, "remark") != null) leave["remark"] = Program.Str(b, "remark");
                        leave["handleoid"] = s.OperatorId;
                        leave["handletime"] = Now(DateTime.Now);
                        NoticeCounts(s.AccountId, 0, UntreatedLm);
                        return Code(0, "data", leave.DeepClone());
                    case "updateall":
                        int[] ids = Ids(b);
                        var handled = mine.Where(l => ((int?)l["status"] ?? 0) == 0 && (ids.Length == 0 || ids.Contains((int)l["id"]))).ToList();
                        foreach (JObject l in handled)
                        {
                            l["status"] = 1;
                            l["handleoid"] = s.OperatorId;
                            l["handletime"] = Now(DateTime.Now);
                        }
                        NoticeCounts(s.AccountId, 0, UntreatedLm);
                        return Code(0, "count", handled.Count);
                }
                return null;
            }
        }
    }
}
