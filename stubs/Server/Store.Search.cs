// Stand-in for the vendor's HTTP server: the searches of the session list and search
// (JSMain.ServerSearch.cs Main_SearchUsers / Main_SearchChatLogs, JSMain.FastreplyLists.cs GetServerSessionList).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        static bool Has(JToken value, string key)
        {
            return value != null && value.ToString().IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>POST /User/SearchUsers {key} → {code, data: the account's operators whose name, friendly name or job number holds the key}.</summary>
        public JObject SearchUsers(OpSession s, JToken body)
        {
            lock (gate)
            {
                string key = Program.Str(body, "key") ?? "";
                var list = Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId
                        && (Has(o["operatorname"], key) || Has(o["friendlyname"], key) || Has(o["jobnum"], key)))
                    .Select(o => new JObject
                    {
                        ["id"] = o["id"], ["operatorname"] = o["operatorname"], ["friendlyname"] = o["friendlyname"],
                        ["jobnum"] = o["jobnum"], ["groupid"] = o["groupid"], ["status"] = opStatus.ContainsKey((int)o["id"]) ? opStatus[(int)o["id"]] : 0
                    });
                return new JObject { ["code"] = 0, ["data"] = new JArray(list) };
            }
        }

        /// <summary>POST /Chat/SearchChatLogs {key[, visitorid]} → {code, data: the stored messages (MessageModel) whose text holds the key, oldest first}.</summary>
        public JObject SearchChatLogs(OpSession s, JToken body)
        {
            lock (gate)
            {
                string key = Program.Str(body, "key") ?? "", vid = Program.Str(body, "visitorid");
                var list = chatQ.Where(m => m.AccountId == s.AccountId && (vid == null || m.VisitorId == vid) && m.Model["undo"] == null
                        && ((int)m.Model["msgtype"] == VisitorMsg || (int)m.Model["msgtype"] == OperatorMsg)
                        && Has(JObject.Parse((string)m.Model["content"])["content"], key))
                    .GroupBy(m => (string)m.Model["msgid"]).Select(g => g.First().Model.DeepClone());
                return new JObject { ["code"] = 0, ["data"] = new JArray(list) };
            }
        }

        /// <summary>GetServerSessionList: {field: value, ...} → {code, data: the account's sessions (SessionItem) whose every sent field holds the value sent}.</summary>
        public JObject ServerSessionList(OpSession s, JToken body)
        {
            lock (gate)
            {
                var wanted = (body as JObject ?? new JObject()).Properties().Where(p => p.Name != "sid").ToList();
                var list = chats.Values.Where(c => c.AccountId == s.AccountId && wanted.All(p => Has(c.Item[p.Name], p.Value.ToString())))
                    .Select(c => c.Item.DeepClone());
                return new JObject { ["code"] = 0, ["data"] = new JArray(list) };
            }
        }
    }
}
