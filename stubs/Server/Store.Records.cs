// Stand-in for the vendor's HTTP server: the settings window's records, exports, logs, uploads, groups
// and the other lists. Each list is kept per account (its first items seeded here), and is
// paged, searched, added to, changed and emptied by what the client sends; the login, SMS and in/out
// logs are read from what the server keeps of logins (Store.Statistic.cs) and codes (Store.Settings.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        static readonly Dictionary<string, string> RecordSeeds = new Dictionary<string, string>
        {
            ["chatrecords"] = "[{'time':'2026-01-05 09:12:00','from':'S1001','to':'V2001','cont':'您好，请问有什么可以帮您？','sfrom':'Alice','sto':'访客组','sstatus':'已读'},"
                + "{'time':'2026-01-05 09:12:40','from':'V2001','to':'S1001','cont':'我想查询订单','sfrom':'Alice','sto':'访客组','sstatus':'已读'},"
                + "{'time':'2026-01-06 14:03:10','from':'S1002','to':'V2002','cont':'已为您转接','sfrom':'Bob','sto':'VIP','sstatus':'未读'}]",
            ["memberstats"] = "[{'MID':'m1','MName':120,'MDeduct':15},{'MID':'m2','MName':80,'MDeduct':20},{'MID':'m3','MName':40,'MDeduct':0}]",
            ["groups"] = "[{'id':1,'name':'客户群','order':1},{'id':2,'name':'供应商','order':2}]",
            ["moneylog"] = "[{'id':1,'money':100,'remark':'充值','time':'2026-01-02 10:00:00'},{'id':2,'money':-30,'remark':'消费','time':'2026-01-03 11:00:00'}]",
            ["challengers"] = "[{'id':1,'name':'op2'},{'id':2,'name':'guest'}]",
            ["likes"] = "[{'id':1,'name':'快速回复','count':5},{'id':2,'name':'满意度评价','count':2}]",
            ["memberlabels"] = "[{'id':1,'memberid':'m1','label':'VIP','membername':'Alice'},{'id':2,'memberid':'m1','label':'老客户','membername':'Alice'},{'id':3,'memberid':'m2','label':'VIP','membername':'Bob'}]",
        };

        readonly Dictionary<string, JArray> recordLists = new Dictionary<string, JArray>();
        readonly Dictionary<int, string> payQRCodes = new Dictionary<int, string>();
        int recordSeq = 100;

        JArray RecordList(OpSession s, string name)
        {
            JArray list;
            if (!recordLists.TryGetValue(s.AccountId + "/" + name, out list))
                recordLists[s.AccountId + "/" + name] = list = RecordSeeds.ContainsKey(name) ? JArray.Parse(RecordSeeds[name]) : new JArray();
            return list;
        }

        /// <summary>The page's JSON, also when the client posted it as a JSON string (JSSettings.GroupInfo.cs).</summary>
        static JObject RecordBody(JToken json)
        {
            if (json != null && json.Type == JTokenType.String)
            {
                try { json = JToken.Parse((string)json); } catch (Newtonsoft.Json.JsonException) { return new JObject(); }
            }
            return json as JObject ?? new JObject();
        }

        /// <summary>One page (1-based; 0 or no size: all) of the list: {total, listKey: items}.</summary>
        static JObject RecordPage(IEnumerable<JToken> items, JObject body, string pageKey, string sizeKey, string listKey)
        {
            var all = items.ToList();
            int page = Math.Max((int?)body[pageKey] ?? 1, 1), size = (int?)body[sizeKey] ?? 0;
            var shown = size > 0 ? all.Skip((page - 1) * size).Take(size) : all;
            return new JObject { ["total"] = all.Count, [listKey] = new JArray(shown.Select(i => i.DeepClone())) };
        }

        // ---------------------------------------------------------------- chat records

        /// <summary>POST /api/chatrecords {pageIndex, pageSize} → {code, data: {total, rows}} (JSSettings.ChatHistoryExport.cs).</summary>
        public JObject ChatRecords(OpSession s, JToken json)
        {
            lock (gate) return new JObject { ["code"] = 0, ["data"] = RecordPage(RecordList(s, "chatrecords"), RecordBody(json), "pageIndex", "pageSize", "rows") };
        }

        /// <summary>POST /logService/logExportChatRecord {key?} → {code, data: {content}}: the records (those holding key) as text lines (JSSettings.ExportChatRecord.cs).</summary>
        public JObject ChatRecordText(OpSession s, JToken json)
        {
            lock (gate)
            {
                string key = Program.Str(json, "key") ?? "";
                var lines = RecordList(s, "chatrecords").OfType<JObject>().Where(r => ((string)r["cont"] ?? "").Contains(key))
                    .Select(r => string.Join("\t", new[] { "time", "sfrom", "from", "to", "cont" }.Select(k => (string)r[k])));
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["content"] = string.Join("\r\n", lines) } };
            }
        }

        // the headers ExportChatHistoryRecords writes, read back as the records' fields
        static readonly Dictionary<string, string> ChatRecordHeaders = new Dictionary<string, string>
        {
            ["发送时间"] = "time", ["流水号"] = "from", ["对方流水号"] = "to", ["内容"] = "cont", ["对方名称"] = "sfrom", ["对方组"] = "sto", ["状态"] = "sstatus",
        };

        /// <summary>POST /chat/importrecords {kind, source, mode, records} → {code, data: {count}}: the records (fields named as the export's headers or its keys) are added (JSSettings.Support.cs importChatRecords).</summary>
        public JObject ImportChatRecords(OpSession s, JToken json)
        {
            lock (gate)
            {
                JArray records = RecordBody(json)["records"] as JArray;
                if (records == null || records.Count == 0) return new JObject { ["code"] = ParamError, ["error"] = "no records" };
                JArray list = RecordList(s, "chatrecords");
                foreach (JObject r in records.OfType<JObject>())
                    list.Add(new JObject(r.Properties().Select(p => new JProperty(ChatRecordHeaders.ContainsKey(p.Name) ? ChatRecordHeaders[p.Name] : p.Name, p.Value))));
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["count"] = records.Count } };
            }
        }

        /// <summary>POST /ClearData → {result}: the account's chat records are emptied (JSSettings.PasswordClearData.cs).</summary>
        public JObject ClearChatRecords(OpSession s)
        {
            lock (gate)
            {
                RecordList(s, "chatrecords").RemoveAll();
                return new JObject { ["result"] = 0 };
            }
        }

        // ---------------------------------------------------------------- lists and files

        /// <summary>POST /api/group/memberMessageStatistics {page, size} → {code, data: {total, list}} (JSSettings.GroupMemberStatistics.cs).</summary>
        public JObject MemberStatistics(OpSession s, JToken json)
        {
            lock (gate) return new JObject { ["code"] = 0, ["data"] = RecordPage(RecordList(s, "memberstats"), RecordBody(json), "page", "size", "list") };
        }

        /// <summary>A multipart upload kept in the account's file list: {codeKey: 0, key: the stored file}.</summary>
        public JObject RecordUpload(OpSession s, HttpListenerRequest req, byte[] raw, string codeKey, string key, Func<JObject, JToken> shape)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { [codeKey] = ParamError, ["error"] = "no file" };
            lock (gate)
                RecordList(s, "files").Add(new JObject { ["id"] = ++recordSeq, ["name"] = f["name"], ["url"] = f["url"], ["size"] = f["length"], ["operatorid"] = s.OperatorId, ["time"] = Now(DateTime.Now) });
            return new JObject { [codeKey] = 0, [key] = shape(f) };
        }

        /// <summary>POST /Setting/GetFileLog {page, size, name?} → {code, data: {total, list}}: the account's uploads (JSSettings.FileLog.cs).</summary>
        public JObject FileLog(OpSession s, JToken json)
        {
            lock (gate)
            {
                JObject body = RecordBody(json);
                string name = (string)body["name"] ?? "";
                return new JObject { ["code"] = 0, ["data"] = RecordPage(RecordList(s, "files").Where(f => ((string)f["name"] ?? "").Contains(name)), body, "page", "size", "list") };
            }
        }

        /// <summary>POST /Setting/GetFileInfo {id} → {code, data: the upload}.</summary>
        public JObject FileInfo(OpSession s, JToken json)
        {
            lock (gate)
            {
                JToken f = RecordList(s, "files").FirstOrDefault(i => (int)i["id"] == ((int?)RecordBody(json)["id"] ?? 0));
                return f == null ? new JObject { ["code"] = DataError, ["error"] = "no such file" } : new JObject { ["code"] = 0, ["data"] = f.DeepClone() };
            }
        }

        // ---------------------------------------------------------------- account logs

        /// <summary>POST /SettingSvc.asmx/GetLoginLog {page, size} → {status, data: {total, list}}: the account's logins, newest first.</summary>
        public JObject LoginLogList(OpSession s, JToken json)
        {
            lock (gate)
            {
                var items = loginLog.Where(e => e.AccountId == s.AccountId).OrderByDescending(e => e.Login)
                    .Select(e => (JToken)new JObject { ["operatorid"] = e.OperatorId, ["operatorname"] = e.Name, ["login"] = Now(e.Login), ["logout"] = e.Logout == null ? null : Now(e.Logout.Value) });
                return new JObject { ["status"] = 0, ["data"] = RecordPage(items, RecordBody(json), "page", "size", "list") };
            }
        }

        /// <summary>POST /SettingSvc.asmx/GetSms {page, size, type} → {status, data: {total, list}}: the verification codes made for the account's operators.</summary>
        public JObject SmsLog(OpSession s, JToken json)
        {
            lock (gate)
            {
                var ops = Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).Select(o => (int)o["id"]).ToList();
                var items = smsCodes.Where(c => ops.Contains(c.Key)).Select(c => (JToken)new JObject { ["operatorid"] = c.Key, ["type"] = Program.Str(json, "type"), ["code"] = c.Value });
                return new JObject { ["status"] = 0, ["data"] = RecordPage(items, RecordBody(json), "page", "size", "list") };
            }
        }

        /// <summary>POST /MineAccountList {page, size} → {ErrorCode, Data: {total, list}}: the operator's logins (in) and logouts (out), newest first.</summary>
        public JObject InOutRecords(OpSession s, JToken json)
        {
            lock (gate)
            {
                var items = loginLog.Where(e => e.AccountId == s.AccountId && e.OperatorId == s.OperatorId)
                    .SelectMany(e => e.Logout == null ? new[] { Tuple.Create("in", e.Login) } : new[] { Tuple.Create("in", e.Login), Tuple.Create("out", e.Logout.Value) })
                    .OrderByDescending(t => t.Item2).Select(t => (JToken)new JObject { ["type"] = t.Item1, ["time"] = Now(t.Item2) });
                return new JObject { ["ErrorCode"] = 0, ["Data"] = RecordPage(items, RecordBody(json), "page", "size", "list") };
            }
        }

        // ---------------------------------------------------------------- payment QR

        /// <summary>POST /UpdatePayQRCode → {ErrorCode, Data: {url}}: the operator's payment QR address, made anew each time.</summary>
        public JObject UpdatePayQRCode(OpSession s)
        {
            lock (gate)
            {
                payQRCodes[s.OperatorId] = Origin + "/pay/" + s.AccountId + "/" + s.OperatorId + "/" + Guid.NewGuid().ToString("N").Substring(0, 8);
                return new JObject { ["ErrorCode"] = 0, ["Data"] = new JObject { ["url"] = payQRCodes[s.OperatorId] } };
            }
        }

        // ---------------------------------------------------------------- contact groups

        /// <summary>POST /User/{Insert|Update|Delete}GroupInfo, /User/UpdateGroupOrder → {ErrorCode, Data: the groups by order}.</summary>
        public JObject GroupInfo(OpSession s, string action, JToken json)
        {
            lock (gate)
            {
                JObject body = RecordBody(json);
                JArray list = RecordList(s, "groups");
                JObject group = list.OfType<JObject>().FirstOrDefault(g => (int)g["id"] == ((int?)body["id"] ?? 0));
                string name = (string)body["name"];
                switch (action)
                {
                    case "insertgroupinfo":
                        if (string.IsNullOrEmpty(name)) return new JObject { ["ErrorCode"] = ParamError, ["Data"] = null };
                        list.Add(new JObject { ["id"] = ++recordSeq, ["name"] = name, ["order"] = list.Count + 1 });
                        break;
                    case "updategroupinfo":
                        if (group == null || string.IsNullOrEmpty(name)) return new JObject { ["ErrorCode"] = ParamError, ["Data"] = null };
                        group["name"] = name;
                        break;
                    case "deletegroupinfo":
                        if (group == null) return new JObject { ["ErrorCode"] = ParamError, ["Data"] = null };
                        group.Remove();
                        break;
                    default:
                        if (group == null || body["order"] == null) return new JObject { ["ErrorCode"] = ParamError, ["Data"] = null };
                        group["order"] = (int)body["order"];
                        break;
                }
                return new JObject { ["ErrorCode"] = 0, ["Data"] = new JArray(list.OrderBy(g => (int)g["order"]).Select(g => g.DeepClone())) };
            }
        }

        /// <summary>POST /group/queryMyGroup {page, size} → {err_code, data: {total, list}} (JSSettings.MyGroups.cs).</summary>
        public JObject MyGroups(OpSession s, JToken json)
        {
            lock (gate) return new JObject { ["err_code"] = 0, ["data"] = RecordPage(RecordList(s, "groups").OrderBy(g => (int)g["order"]), RecordBody(json), "page", "size", "list") };
        }

        // ---------------------------------------------------------------- the other lists

        /// <summary>A paged list in the caller's envelope (codeKey 0, data: {total, list}).</summary>
        public JObject RecordListPage(OpSession s, string name, string codeKey, JToken json)
        {
            lock (gate) return new JObject { [codeKey] = 0, ["data"] = RecordPage(RecordList(s, name), RecordBody(json), "page", "size", "list") };
        }

        /// <summary>POST /Account/YYBTCount → {status, data: {count}}: the challengers kept.</summary>
        public JObject ChallengerCount(OpSession s)
        {
            lock (gate) return new JObject { ["status"] = 0, ["data"] = new JObject { ["count"] = RecordList(s, "challengers").Count } };
        }

        /// <summary>POST /likeFind {key} → {code, data: the likes whose name holds key}.</summary>
        public JObject LikeFind(OpSession s, JToken json)
        {
            lock (gate)
            {
                string key = Program.Str(json, "key") ?? "";
                return new JObject { ["code"] = 0, ["data"] = new JArray(RecordList(s, "likes").Where(l => ((string)l["name"]).Contains(key)).Select(l => l.DeepClone())) };
            }
        }

        /// <summary>POST /asset/Member_And_Live.axd?type=DelAllMemberLabel {memberid} | CleanLabelMemberName {names} → {code, data: {count}}.</summary>
        public JObject MemberLabels(OpSession s, string type, JToken json)
        {
            lock (gate)
            {
                JObject body = RecordBody(json);
                JArray list = RecordList(s, "memberlabels");
                List<JToken> hit;
                if (type == "DelAllMemberLabel")
                {
                    string member = (string)body["memberid"];
                    if (string.IsNullOrEmpty(member)) return new JObject { ["code"] = ParamError, ["error"] = "memberid is required" };
                    hit = list.Where(l => (string)l["memberid"] == member).ToList();
                    foreach (JToken l in hit) l.Remove();
                }
                else if (type == "CleanLabelMemberName")
                {
                    var names = (body["names"] as JArray ?? new JArray()).Select(n => (string)n).ToList();
                    hit = list.Where(l => !names.Contains((string)l["membername"]) && (string)l["membername"] != "").ToList();
                    foreach (JToken l in hit) l["membername"] = "";
                }
                else return null;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["count"] = hit.Count, ["list"] = list.DeepClone() } };
            }
        }

        /// <summary>A kept item: the body (with its id; a new one gets the next id) replaces the item of that id, or is added (first when atFront) → {codeKey: 0, data: the item}.</summary>
        public JObject RecordSave(OpSession s, string name, string codeKey, JToken json, bool atFront)
        {
            lock (gate)
            {
                JObject body = RecordBody(json);
                if (!body.HasValues) return new JObject { [codeKey] = ParamError, ["data"] = null };
                JArray list = RecordList(s, name);
                JToken old = list.FirstOrDefault(i => body["id"] != null && (int?)i["id"] == (int?)body["id"]);
                JObject item = (JObject)body.DeepClone();
                if (item["id"] == null) item["id"] = ++recordSeq;
                if (old != null) old.Replace(item);
                else if (atFront) list.AddFirst(item);
                else list.Add(item);
                return new JObject { [codeKey] = 0, ["data"] = item.DeepClone() };
            }
        }
    }
}
