// Stand-in for the vendor's HTTP server: the settings window's service configuration (issue 13).
// Each configuration list of the account (app access, BCP links, blacklists, IP blacklist, anti-block
// URLs, sensitive words and their log, working time, work-order types and rules, menus, forms,
// routing, session rules, auto-replies, CRM tags, common phrases, batch sends…) is kept by name:
// list, add, edit, delete, sort, save, read back. The quick replies are the ones data.json holds (the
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

        static JObject SvcOk(JToken data) { return new JObject { ["code"] = 0, ["message"] = "操作成功", ["data"] = data }; }
        static JObject SvcFail(int code, string text) { return new JObject { ["code"] = code, ["message"] = text }; }

        JArray SvcList(OpSession s, string name)
        {
            string key = s.AccountId + "/" + name;
            JToken list;
            if (!serviceLists.TryGetValue(key, out list) || !(list is JArray)) serviceLists[key] = list = new JArray();
            return (JArray)list;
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
                        if (item == null || !item.Properties().Any(p => p.Name != "id" && p.Name != "op" && p.Value.ToString().Length > 0)) return SvcFail(ParamError, "empty item");
                        item = (JObject)item.DeepClone();
                        item.Remove("op");
                        item["id"] = items.Select(SvcId).DefaultIfEmpty(0).Max() + 1;
                        if (item["seq"] == null) item["seq"] = items.Count + 1;
                        items.Add(item);
                        return SvcOk(item.DeepClone());
                    case "edit":
                        JObject found = items.OfType<JObject>().FirstOrDefault(i => SvcId(i) == SvcId(body));
                        if (found == null) return SvcFail(DataError, "no such item");
                        foreach (JProperty p in ((JObject)body).Properties().Where(p => p.Name != "op")) found[p.Name] = p.Value.DeepClone();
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
    }
}
