// Stand-in for the vendor's HTTP server: the settings window's service configuration.
// Each configuration list of the account (app access, BCP links, blacklists, IP blacklist, anti-block
// URLs, sensitive words and their log, working time, work-order types and rules, menus, forms,
// routing, session rules, auto-replies, CRM tags, common phrases, batch sends…) is kept by name:
// list, add, edit, delete, sort, save, read back. The work-order types start as data.json's and the
// routing list as the account's operators. The quick replies are the ones data.json holds (the
// main window's sync reads them), the operators and groups too; a batch send reaches its visitors.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, JToken> serviceLists = new Dictionary<string, JToken>();
        // what a saved object reads as before the account saved one
        static readonly Dictionary<string, string> serviceDefaults = new Dictionary<string, string>
        {
            ["evaluation"] = "{\"isEnable\":false,\"inviteType\":\"0\",\"messageContent\":\"\"}",
        };

        const int FormatError = 1018, BatchNoData = 1032;

        static JObject SvcOk(JToken data) { return new JObject { ["code"] = 0, ["message"] = "操作成功", ["data"] = data }; }
        static JObject SvcFail(int code, string text) { return new JObject { ["code"] = code, ["message"] = text }; }

        JArray SvcList(OpSession s, string name)
        {
            string key = s.AccountId + "/" + name;
            JToken list;
            if (!serviceLists.TryGetValue(key, out list) || !(list is JArray)) serviceLists[key] = list = SvcSeed(s, name);
            return (JArray)list;
        }

        // the lists that start from the account's data: its work-order types (which the main window's work
        // orders read too, Store.WorkOrder.cs) and its operators in routing order
        JArray SvcSeed(OpSession s, string name)
        {
            if (name == "workordertype") return new JArray(Arr("workordertypes").Where(t => InAccount(t, s.AccountId)).Select(t => t.DeepClone()));
            if (name != "distribution") return new JArray();
            var ops = Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).ToList();
            return new JArray(ops.Select((o, i) => new JObject { ["id"] = o["id"], ["operatorid"] = o["id"], ["operatorname"] = o["operatorname"], ["friendlyname"] = o["friendlyname"], ["seq"] = i + 1 }));
        }

        static int SvcId(JToken t) { return (int?)(t as JObject)?["id"] ?? 0; }

        /// <summary>POST /cmdServiceSettings/{list}/{op} → {code, message, data}: the named list of the account.
        /// op: list, get (the saved object), add, edit, delete (id or ids), sort (ids in their new order),
        /// save (the whole list or object replaced), reset, resetorder (back to the order of the ids), opt (the body's op says add, edit or del).</summary>
        public JObject ServiceSetting(OpSession s, string list, string op, JToken body)
        {
            lock (gate)
            {
                if (op == "opt") op = Program.Str(body, "op") == "del" ? "delete" : Program.Str(body, "op") ?? "";
                JArray items = SvcList(s, list);
                switch (op)
                {
                    case "list": return SvcOk(items.DeepClone());
                    case "get":
                        JToken value;
                        return SvcOk(serviceLists.TryGetValue(s.AccountId + "/" + list + "#", out value) ? value.DeepClone() : serviceDefaults.ContainsKey(list) ? JToken.Parse(serviceDefaults[list]) : new JObject());
                    case "save":
                        if (body == null) return SvcFail(ParamError, "nothing to save");
                        if (body is JArray) { items.RemoveAll(); foreach (JToken t in body) items.Add(t.DeepClone()); }
                        else serviceLists[s.AccountId + "/" + list + "#"] = body.DeepClone();
                        return SvcOk(body.DeepClone());
                    case "reset": items.RemoveAll(); return SvcOk(items.DeepClone());
                    case "resetorder":
                        var byId = items.OfType<JObject>().OrderBy(SvcId).ToList();
                        items.RemoveAll();
                        foreach (JObject i in byId) { i["seq"] = items.Count + 1; items.Add(i); }
                        return SvcOk(items.DeepClone());
                    case "add":
                        JObject item = body as JObject;
                        if (item == null || !item.Properties().Any(p => p.Name != "id" && p.Name != "op" && p.Name != "sid" && p.Value.ToString().Length > 0)) return SvcFail(ParamError, "empty item");
                        item = (JObject)item.DeepClone();
                        item.Remove("op");
                        item.Remove("sid");
                        item["id"] = items.Select(SvcId).DefaultIfEmpty(0).Max() + 1;
                        if (item["seq"] == null) item["seq"] = items.Count + 1;
                        items.Add(item);
                        return SvcOk(item.DeepClone());
                    case "edit":
                        JObject found = items.OfType<JObject>().FirstOrDefault(i => SvcId(i) == SvcId(body));
                        if (found == null) return SvcFail(DataError, "no such item");
                        foreach (JProperty p in ((JObject)body).Properties().Where(p => p.Name != "op" && p.Name != "sid")) found[p.Name] = p.Value.DeepClone();
                        return SvcOk(found.DeepClone());
                    case "delete":
                        List<int> ids = SvcIds(body);
                        int removed = 0;
                        foreach (JToken t in items.Where(i => ids.Contains(SvcId(i))).ToList()) { t.Remove(); removed++; }
                        return removed == 0 ? SvcFail(DataError, "no such item") : SvcOk(new JObject { ["ids"] = new JArray(ids) });
                    case "sort":
                        List<int> order = SvcIds(body);
                        foreach (JObject i in items.OfType<JObject>()) if (order.Contains(SvcId(i))) i["seq"] = order.IndexOf(SvcId(i)) + 1;
                        var sorted = items.OfType<JObject>().OrderBy(i => (int?)i["seq"] ?? 0).ToList();
                        items.RemoveAll();
                        foreach (JObject i in sorted) items.Add(i);
                        return SvcOk(items.DeepClone());
                }
                return SvcFail(ParamError, "unknown operation " + op);
            }
        }

        static List<int> SvcIds(JToken body)
        {
            JToken ids = body is JArray ? body : (body as JObject)?["ids"];
            if (ids is JArray) return ids.Select(t => (int?)t ?? 0).ToList();
            return new List<int> { SvcId(body) };
        }

        /// <summary>A body the client posted as JSON text inside a string is read as that JSON.</summary>
        static JToken SvcBody(JToken b)
        {
            if (b == null || b.Type != JTokenType.String) return b;
            try { return JToken.Parse((string)b); } catch (Newtonsoft.Json.JsonException) { return null; }
        }

        static string SvcStr(JToken body, params string[] names)
        {
            foreach (string n in names) { string v = Program.Str(body, n); if (!string.IsNullOrEmpty(v)) return v; }
            return null;
        }

        /// <summary>The reply with its code also under the caller's key (errcode, errorcode, nWarnningID…).</summary>
        public static JObject SvcAlias(JObject reply, params string[] keys)
        {
            foreach (string k in keys) reply[k] = reply["code"];
            return reply;
        }

        // ---------------------------------------------------------------- blacklist

        /// <summary>The account's blacklist (the settings list "blacklist"); a listed visitor's conversation
        /// is marked black, so /visitor/send refuses it, and unmarked when the entry goes.</summary>
        public JObject BlackList(OpSession s, string op, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                JArray items = SvcList(s, "blacklist");
                if (op == "info")
                {
                    JToken item = items.FirstOrDefault(i => SvcId(i) == SvcId(body));
                    return item == null ? SvcFail(DataError, "no such item") : SvcOk(item.DeepClone());
                }
                if (op == "page")
                {
                    return SvcOk(new JObject { ["list"] = items.DeepClone(), ["total"] = items.Count });
                }
                var before = items.Select(i => (string)i["visitorid"]).ToList();
                JObject reply = ServiceSetting(s, "blacklist", op, body);
                var after = items.Select(i => (string)i["visitorid"]).ToList();
                foreach (Chat c in chats.Values.Where(c => c.AccountId == s.AccountId && (before.Contains(c.VisitorId) || after.Contains(c.VisitorId))))
                    c.Item["isblack"] = after.Contains(c.VisitorId) ? 1 : 0;
                return reply;
            }
        }

        // ---------------------------------------------------------------- quick replies

        JObject OwnGroup(OpSession s, int id) { return Arr("fastreplygroups").FirstOrDefault(g => (int?)g["id"] == id && (int?)g["ownerid"] == s.OperatorId); }
        JObject OwnReply(OpSession s, int id) { return Arr("fastreplies").FirstOrDefault(r => (int?)r["id"] == id && (int?)r["ownerid"] == s.OperatorId); }

        static JObject SvcItemReply(JObject item)
        {
            return new JObject { ["code"] = 0, ["id"] = item["id"], ["data"] = item.DeepClone(), ["errmsg"] = item.DeepClone() };
        }

        static JArray Swap(IEnumerable<JObject> list, int a, int b)
        {
            JObject x = list.FirstOrDefault(i => (int?)i["id"] == a), y = list.FirstOrDefault(i => (int?)i["id"] == b);
            if (x == null || y == null) return null;
            JToken seq = x["seq"];
            x["seq"] = y["seq"];
            y["seq"] = seq;
            return new JArray(new JObject { ["id"] = a, ["seq"] = x["seq"] }, new JObject { ["id"] = b, ["seq"] = y["seq"] });
        }

        /// <summary>/FastReplyGroup/{op}: the operator's own quick-reply groups (data.json "fastreplygroups",
        /// which the main window's sync reads). query, add {name}, modify {id, name|updateName, sortId|updateSortId},
        /// delete {id} (its replies too), swap {currId, targetId}.</summary>
        public JObject FastReplyGroup(OpSession s, string op, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                var own = Arr("fastreplygroups").Where(g => (int?)g["ownerid"] == s.OperatorId).OrderBy(g => (int?)g["seq"] ?? 0);
                switch (op)
                {
                    case "query": return SvcOk(new JArray(own.Select(g => g.DeepClone())));
                    case "add":
                        string name = SvcStr(body, "name");
                        if (string.IsNullOrEmpty(name)) return SvcFail(ParamError, "name is required");
                        JObject group = new JObject
                        {
                            ["id"] = Arr("fastreplygroups").Select(g => (int?)g["id"] ?? 0).DefaultIfEmpty(0).Max() + 1,
                            ["ownerid"] = s.OperatorId, ["name"] = name, ["pid"] = 0,
                            ["seq"] = (int?)(body as JObject)?["sortId"] ?? own.Count() + 1, ["op"] = ""
                        };
                        ((JArray)data["fastreplygroups"]).Add(group);
                        return SvcItemReply(group);
                    case "modify":
                        JObject g1 = OwnGroup(s, SvcId(body));
                        if (g1 == null) return SvcFail(DataError, "no such group");
                        if (SvcStr(body, "updateName", "name") != null) g1["name"] = SvcStr(body, "updateName", "name");
                        if (SvcStr(body, "updateSortId", "sortId", "seq") != null) g1["seq"] = int.Parse(SvcStr(body, "updateSortId", "sortId", "seq"));
                        return SvcItemReply(g1);
                    case "delete":
                        JObject g2 = OwnGroup(s, SvcId(body));
                        if (g2 == null) return SvcFail(DataError, "no such group");
                        foreach (JObject r in Arr("fastreplies").Where(r => (int?)r["groupid"] == SvcId(g2) && (int?)r["ownerid"] == s.OperatorId).ToList()) r.Remove();
                        g2.Remove();
                        return new JObject { ["code"] = 0, ["id"] = SvcId(body) };
                    case "swap":
                        JArray sort = Swap(own.ToList(), (int?)body?["currId"] ?? 0, (int?)body?["targetId"] ?? 0);
                        return sort == null ? SvcFail(DataError, "no such group") : SvcOk(sort);
                }
                return null;
            }
        }

        /// <summary>/FastReply/{op}: the operator's own quick replies (data.json "fastreplies"). query, add
        /// {groupid|catagoryid|fastreplygroupid, title, content|html|fastreplystr} into an own group, modify {id, …},
        /// delete {id} | {groupid} (all of the group) | [ids], swap {currId, targetId}, sync (to mobile: counted).</summary>
        public JObject FastReply(OpSession s, string op, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                var own = Arr("fastreplies").Where(r => (int?)r["ownerid"] == s.OperatorId).OrderBy(r => (int?)r["groupid"] ?? 0).ThenBy(r => (int?)r["seq"] ?? 0);
                switch (op)
                {
                    case "query": return SvcOk(new JArray(own.Select(r => r.DeepClone())));
                    case "add":
                        string content = SvcStr(body, "content", "html", "fastreplystr");
                        int groupid = int.Parse(SvcStr(body, "groupid", "catagoryid", "fastreplygroupid") ?? "0");
                        if (string.IsNullOrEmpty(content)) return SvcFail(FormatError, "content is required");
                        if (OwnGroup(s, groupid) == null) return SvcFail(DataError, "no such group");
                        JObject reply = new JObject
                        {
                            ["id"] = Arr("fastreplies").Select(r => (int?)r["id"] ?? 0).DefaultIfEmpty(0).Max() + 1,
                            ["ownerid"] = s.OperatorId, ["groupid"] = groupid, ["title"] = SvcStr(body, "title") ?? content,
                            ["contenttype"] = 1, ["content"] = content,
                            ["seq"] = own.Count(r => (int?)r["groupid"] == groupid) + 1
                        };
                        ((JArray)data["fastreplies"]).Add(reply);
                        return SvcItemReply(reply);
                    case "modify":
                        JObject r1 = OwnReply(s, SvcId(body));
                        if (r1 == null) return SvcFail(DataError, "no such reply");
                        if (SvcStr(body, "title") != null) r1["title"] = SvcStr(body, "title");
                        if (SvcStr(body, "updateHtml", "html", "content") != null) r1["content"] = SvcStr(body, "updateHtml", "html", "content");
                        string g = SvcStr(body, "updateGroupId", "groupid");
                        if (g != null && g != "0")
                        {
                            if (OwnGroup(s, int.Parse(g)) == null) return SvcFail(DataError, "no such group");
                            r1["groupid"] = int.Parse(g);
                        }
                        return SvcItemReply(r1);
                    case "delete":
                        List<JObject> gone = body is JArray ? own.Where(r => body.Any(t => (int?)t == SvcId(r))).ToList()
                            : (body as JObject)?["id"] == null ? own.Where(r => (int?)r["groupid"] == (int?)body?["groupid"]).ToList()
                            : own.Where(r => SvcId(r) == SvcId(body)).ToList();
                        if (gone.Count == 0) return SvcFail(DataError, "no such reply");
                        foreach (JObject r in gone) r.Remove();
                        return new JObject { ["code"] = 0, ["ids"] = new JArray(gone.Select(SvcId)) };
                    case "swap":
                        JArray sort = Swap(own.ToList(), int.Parse(SvcStr(body, "currId") ?? "0"), int.Parse(SvcStr(body, "targetId") ?? "0"));
                        return sort == null ? SvcFail(DataError, "no such reply") : SvcOk(sort);
                    case "sync":
                        SvcList(s, "mobilesync").Add(new JObject { ["operatorid"] = s.OperatorId, ["count"] = own.Count(), ["time"] = Now(DateTime.Now) });
                        return SvcOk(new JObject { ["count"] = own.Count() });
                }
                return null;
            }
        }

        /// <summary>/Servers/UpdateFastreply: the page's reply saved (added, or changed when its id is the
        /// operator's) → {errcode, errmsg: the reply}.</summary>
        public JObject SaveFastReply(OpSession s, JToken body)
        {
            lock (gate)
            {
                return SvcAlias(OwnReply(s, SvcId(SvcBody(body))) != null ? FastReply(s, "modify", body) : FastReply(s, "add", body), "errcode");
            }
        }

        // ---------------------------------------------------------------- operators, groups, roles, members

        static JObject Public(JObject op) { JObject o = (JObject)op.DeepClone(); o.Remove("password"); o.Remove("historypwd"); return o; }

        JObject OperatorsAndGroups(OpSession s)
        {
            return SvcOk(new JObject
            {
                ["operators"] = new JArray(Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).Select(Public)),
                ["groups"] = new JArray(Arr("groups").Where(g => (int?)g["accountid"] == s.AccountId).Select(g => g.DeepClone()))
            });
        }

        /// <summary>/cmdServiceSettings/operators/{action}: GetGroups, GetOperators, AddGroup {name}, UpdateGroup {id, name},
        /// DelGroup {id}, AddOperator {operatorname, password, …}, UpdateOperator {id, …}, DelOperator {id} →
        /// {code, data: {operators, groups}} of the account.</summary>
        public JObject Operators(OpSession s, string action, JToken body)
        {
            lock (gate)
            {
                JObject b = SvcBody(body) as JObject ?? new JObject();
                string list = action.EndsWith("group") ? "groups" : "operators";
                JObject found = Arr(list).FirstOrDefault(o => (int?)o["accountid"] == s.AccountId && SvcId(o) == SvcId(b));
                if (action.StartsWith("add"))
                {
                    string name = SvcStr(b, list == "groups" ? "name" : "operatorname");
                    if (string.IsNullOrEmpty(name)) return SvcFail(ParamError, "name is required");
                    if (list == "operators" && Operator(s.AccountId, name) != null) return SvcFail(ParamError, "operatorname exists");
                    JObject item = (JObject)b.DeepClone();
                    item["id"] = Arr(list).Select(SvcId).DefaultIfEmpty(0).Max() + 1;
                    item["accountid"] = s.AccountId;
                    if (list == "operators" && item["password"] == null) item["password"] = "123456";
                    ((JArray)data[list]).Add(item);
                }
                else if (action.StartsWith("update") || action.StartsWith("del"))
                {
                    if (found == null) return SvcFail(DataError, "no such item");
                    if (action.StartsWith("del")) found.Remove();
                    else foreach (JProperty p in b.Properties().Where(p => p.Name != "id" && p.Name != "accountid")) found[p.Name] = p.Value.DeepClone();
                }
                else if (action != "getgroups" && action != "getoperators") return SvcFail(ParamError, "unknown operation " + action);
                return OperatorsAndGroups(s);
            }
        }

        /// <summary>/api/members/getusers {page, size} → {errorCode, data: {list, total}}; /api/members/updateuser {id, …}
        /// → {errorCode, data: the operator}.</summary>
        public JObject Members(OpSession s, string op, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                var ops = Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).ToList();
                if (op == "getusers")
                {
                    int page = Math.Max(1, (int?)body?["page"] ?? 1), size = Math.Max(1, (int?)body?["size"] ?? 20);
                    return SvcAlias(SvcOk(new JObject { ["list"] = new JArray(ops.Skip((page - 1) * size).Take(size).Select(Public)), ["total"] = ops.Count }), "errorCode");
                }
                JObject found = ops.FirstOrDefault(o => SvcId(o) == SvcId(body));
                if (found == null) return SvcAlias(SvcFail(DataError, "no such operator"), "errorCode");
                foreach (JProperty p in ((JObject)body).Properties().Where(p => p.Name != "id" && p.Name != "accountid" && p.Name != "password")) found[p.Name] = p.Value.DeepClone();
                return SvcAlias(SvcOk(Public(found)), "errorCode");
            }
        }

        /// <summary>/api/Common/RoleType_Reg|Update|Del {id, name, permission} → {code, nWarnningID, data: the account's
        /// roles, Data: the role} (FSettings.RoleRequest reads the list, JSSettings.RoleSave the role).</summary>
        public JObject Role(OpSession s, string op, JToken body)
        {
            lock (gate)
            {
                JObject b = SvcBody(body) as JObject ?? new JObject();
                JObject role = Arr("roles").FirstOrDefault(r => (int?)r["accountid"] == s.AccountId && SvcId(r) == SvcId(b));
                if (op == "roletype_reg")
                {
                    if (string.IsNullOrEmpty(SvcStr(b, "name"))) return SvcAlias(SvcFail(ParamError, "name is required"), "nWarnningID");
                    role = new JObject { ["id"] = Arr("roles").Select(SvcId).DefaultIfEmpty(0).Max() + 1, ["accountid"] = s.AccountId, ["name"] = SvcStr(b, "name"), ["permission"] = (long?)b["permission"] ?? 0 };
                    ((JArray)data["roles"]).Add(role);
                }
                else if (role == null) return SvcAlias(SvcFail(DataError, "no such role"), "nWarnningID");
                else if (op == "roletype_del") role.Remove();
                else foreach (JProperty p in b.Properties().Where(p => p.Name != "id" && p.Name != "accountid")) role[p.Name] = p.Value.DeepClone();
                JObject reply = SvcOk(new JArray(Arr("roles").Where(r => (int?)r["accountid"] == s.AccountId).Select(r => r.DeepClone())));
                reply["Data"] = role.DeepClone();
                return SvcAlias(reply, "nWarnningID");
            }
        }

        /// <summary>/UserPermit → {code, permit: the operator's role and its permission}.</summary>
        public JObject UserPermit(OpSession s)
        {
            lock (gate)
            {
                JObject role = Arr("roles").FirstOrDefault(r => (int?)r["accountid"] == s.AccountId && SvcId(r) == ((int?)s.Operator["roleid"] ?? 0));
                return new JObject { ["code"] = 0, ["permit"] = new JObject { ["roleid"] = s.Operator["roleid"], ["permission"] = role?["permission"] } };
            }
        }

        // ---------------------------------------------------------------- sensitive-word log, common phrases

        /// <summary>/LogSensitive/Remove {type} → {code}: the sensitive-word log entries of that type cleared.</summary>
        public JObject ClearSensitiveLog(OpSession s, JToken body)
        {
            lock (gate)
            {
                string type = Program.Str(SvcBody(body), "type");
                if (string.IsNullOrEmpty(type)) return SvcFail(ParamError, "type is required");
                foreach (JToken t in SvcList(s, "sensitivelog").Where(l => (string)l["type"] == type).ToList()) t.Remove();
                return SvcOk(SvcList(s, "sensitivelog").DeepClone());
            }
        }

        /// <summary>/webapi.php?action=getwords&amp;page&amp;size → {errcode, data: the common phrases as JSON text}.</summary>
        public JObject Words(OpSession s, string page, string size)
        {
            lock (gate)
            {
                int p = Math.Max(1, int.Parse(page ?? "1")), n = Math.Max(1, int.Parse(size ?? "20"));
                return new JObject { ["errcode"] = 0, ["data"] = new JArray(SvcList(s, "usualphrase").Skip((p - 1) * n).Take(n)).ToString(Newtonsoft.Json.Formatting.None) };
            }
        }

        // ---------------------------------------------------------------- batch send

        /// <summary>set_cn.php {visitorids, content}: the text goes to each of the account's visitors named
        /// (as the operator's message, seen on /visitor/messages), and the batch is kept and counted;
        /// no known visitor → batchsend_no_data (1032).</summary>
        public JObject BatchSend(OpSession s, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                string content = SvcStr(body, "content", "text");
                var targets = ((body as JObject)?["visitorids"] as JArray ?? new JArray()).Select(t => FindChat(s.AccountId, (string)t)).Where(c => c != null).ToList();
                if (string.IsNullOrEmpty(content)) return SvcFail(ParamError, "content is required");
                if (targets.Count == 0) return SvcFail(BatchNoData, "batchsend_no_data");
                JObject batch = new JObject
                {
                    ["id"] = SvcList(s, "batchsend").Select(SvcId).DefaultIfEmpty(0).Max() + 1, ["content"] = content,
                    ["visitorids"] = new JArray(targets.Select(c => c.VisitorId)), ["sends"] = 0, ["delivered"] = 0, ["time"] = Now(DateTime.Now)
                };
                SvcList(s, "batchsend").Add(batch);
                Deliver(s, batch, targets);
                return SvcOk(batch.DeepClone());
            }
        }

        void Deliver(OpSession s, JObject batch, List<Chat> targets)
        {
            foreach (Chat c in targets)
                Enqueue(chatQ, ref cseq, s.AccountId, 0, s.OperatorId, c.VisitorId, OperatorMsg, new JObject { ["contenttype"] = 0, ["content"] = (string)batch["content"], ["nickname"] = s.Operator["friendlyname"] });
            batch["sends"] = (int)batch["sends"] + 1;
            batch["delivered"] = (int)batch["delivered"] + targets.Count;
        }

        /// <summary>batchsend_list_status_record.php {page, size} → {code, data: {list, total}}: the batches with their counts.</summary>
        public JObject BatchStatistics(OpSession s, JToken body)
        {
            lock (gate)
            {
                body = SvcBody(body);
                int page = Math.Max(1, (int?)body?["page"] ?? 1), size = Math.Max(1, (int?)body?["size"] ?? 20);
                JArray list = SvcList(s, "batchsend");
                return SvcOk(new JObject { ["list"] = new JArray(list.Reverse().Skip((page - 1) * size).Take(size).Select(t => t.DeepClone())), ["total"] = list.Count, ["delivered"] = list.Sum(t => (int)t["delivered"]) });
            }
        }

        /// <summary>batchsend_circular.php {id}: the kept batch sent to its visitors again now → {code, data: the batch}.</summary>
        public JObject BatchCircular(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject batch = SvcList(s, "batchsend").OfType<JObject>().FirstOrDefault(b => SvcId(b) == SvcId(SvcBody(body)));
                if (batch == null) return SvcFail(DataError, "no such batch");
                Deliver(s, batch, batch["visitorids"].Select(t => FindChat(s.AccountId, (string)t)).Where(c => c != null).ToList());
                return SvcOk(batch.DeepClone());
            }
        }
    }
}
