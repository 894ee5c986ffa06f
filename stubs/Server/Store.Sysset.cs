// Stand-in for the vendor's HTTP server: system settings through /cmdSysSettings/* and the
// operator's own user settings (/Chat/*UserSetting*). A system setting is kept per account (by name,
// the same store /cmdSysSettings/getSystemSetting reads by code) or, when it is saved with an "op", per
// operator; a read by operator sees the account's settings with that operator's own values over them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, string> opSettings = new Dictionary<string, string>();
        readonly Dictionary<string, int> settingKinds = new Dictionary<string, int>();
        readonly Dictionary<int, JObject> userSettings = new Dictionary<int, JObject>();

        static readonly string[] OpKeys = { "op", "userid" };

        /// <summary>The code under each key the callers of these paths read (code, result, errorCode, errorcode, status_code, ret).</summary>
        static JObject SysReply(int code, JToken data)
        {
            return new JObject { ["code"] = code, ["result"] = code, ["errorCode"] = code, ["errorcode"] = code, ["status_code"] = code, ["ret"] = code, ["data"] = data };
        }

        /// <summary>A request or save item's setting name: setid, paramname, name, key, code or M.</summary>
        static string SettingName(JToken item)
        {
            foreach (string k in new[] { "setid", "paramname", "name", "key", "code", "M" })
            {
                string v = Program.Str(item, k);
                if (!string.IsNullOrEmpty(v)) return v;
            }
            return item.Type == JTokenType.String ? (string)item : null;
        }

        static string SettingValue(JToken item)
        {
            foreach (string k in new[] { "setval", "paramvalue", "value" })
            {
                JToken t = (item as JObject)?[k];
                if (t != null) return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
            }
            return null;
        }

        JObject ParamItem(OpSession s, string op, string name, int seq)
        {
            string value = null;
            bool own = op != null && opSettings.TryGetValue(s.AccountId + "/" + op + "/" + name, out value);
            if (!own && !systemSettings.TryGetValue(s.AccountId + "/" + name, out value)) return null;
            int kind;
            settingKinds.TryGetValue(s.AccountId + "/" + name, out kind);
            return new JObject { ["paramname"] = name, ["paramvalue"] = value, ["op"] = own ? op : null, ["kind"] = kind, ["seq"] = seq };
        }

        /// <summary>The stored names of the account (and of the operator, when op is given).</summary>
        IEnumerable<string> SettingNames(OpSession s, string op)
        {
            string acc = s.AccountId + "/", own = acc + op + "/";
            return systemSettings.Keys.Where(k => k.StartsWith(acc)).Select(k => k.Substring(acc.Length))
                .Concat(op == null ? new string[0] : opSettings.Keys.Where(k => k.StartsWith(own)).Select(k => k.Substring(own.Length)))
                .Distinct().OrderBy(n => n);
        }

        JArray ParamList(OpSession s, string op, IList<JToken> asked)
        {
            IEnumerable<KeyValuePair<string, string>> names = asked.Count == 0
                ? SettingNames(s, op).Select(n => new KeyValuePair<string, string>(n, op))
                : asked.Select(i => new KeyValuePair<string, string>(SettingName(i), op ?? Program.Str(i, "op")));
            JArray list = new JArray();
            foreach (var n in names.Where(n => n.Key != null))
            {
                JObject item = ParamItem(s, n.Value, n.Key, list.Count);
                if (item != null) list.Add(item);
            }
            return list;
        }

        static List<JToken> Items(JToken body)
        {
            return body is JArray ? body.Children().ToList() : body is JObject ? new List<JToken> { body } : new List<JToken>();
        }

        /// <summary>POST /cmdSysSettings/getSystemSettings [{name}…] → data: [ParamItem] (no names: all of them);
        /// getSystemSettingsWithCpts → data: {params: [ParamItem], groups: [{kind, names}]}.</summary>
        public JObject SysSettingsGet(OpSession s, JToken body, bool withCpts)
        {
            lock (gate)
            {
                JArray list = ParamList(s, null, Items(body));
                if (!withCpts) return SysReply(0, list);
                JArray groups = new JArray(list.GroupBy(i => (int)i["kind"]).Select(g => new JObject { ["kind"] = g.Key, ["names"] = new JArray(g.Select(i => i["paramname"])) }));
                return SysReply(0, new JObject { ["params"] = list, ["groups"] = groups });
            }
        }

        /// <summary>POST /cmdSysSettings/getSystemSettingsByOp [{key:"op", value}…, {name}…] → data: [ParamItem] for that
        /// operator (the logged-in one when none is named): the named settings, or all of them.</summary>
        public JObject SysSettingsByOp(OpSession s, JToken body)
        {
            lock (gate)
            {
                List<JToken> items = Items(body);
                JToken opItem = items.FirstOrDefault(i => OpKeys.Contains(SettingName(i)) && SettingValue(i) != null);
                string op = opItem != null ? SettingValue(opItem) : items.Select(i => Program.Str(i, "op")).FirstOrDefault(o => !string.IsNullOrEmpty(o)) ?? s.OperatorId.ToString();
                List<JToken> asked = items.Where(i => SettingValue(i) == null && SettingName(i) != "client" && !OpKeys.Contains(SettingName(i))).ToList();
                return SysReply(0, ParamList(s, op, asked));
            }
        }

        /// <summary>POST /cmdSysSettings/saveSettings [{setid, setval[, op, kind]}…], saveSetting {…} (and
        /// /chatmobileapi/setting.ashx?action=UpdateSetting, JSSettings.SendCode.cs's SaveSetting): all kept, or none
        /// when an item has no name (or nothing is sent) → data: the saved items.</summary>
        public JObject SysSettingsSave(OpSession s, JToken body)
        {
            lock (gate)
            {
                List<JToken> items = Items(body);
                if (items.Count == 0 || items.Any(i => SettingName(i) == null)) return SysReply(ParamError, null);
                JArray saved = new JArray();
                foreach (JToken i in items)
                {
                    string name = SettingName(i), op = Program.Str(i, "op");
                    if (string.IsNullOrEmpty(op)) systemSettings[s.AccountId + "/" + name] = SettingValue(i) ?? "";
                    else opSettings[s.AccountId + "/" + op + "/" + name] = SettingValue(i) ?? "";
                    if ((i as JObject)?["kind"] != null) settingKinds[s.AccountId + "/" + name] = (int)i["kind"];
                    saved.Add(ParamItem(s, string.IsNullOrEmpty(op) ? null : op, name, saved.Count));
                }
                return SysReply(0, saved);
            }
        }

        /// <summary>POST /Chat/SaveUserSetting {field: value…} → {code, data: the operator's user settings}: the fields kept
        /// (nothing sent is refused); /Chat/GetUserSettings → {code, data}.</summary>
        public JObject UserSettings(OpSession s, JToken body, bool save)
        {
            lock (gate)
            {
                JObject mine;
                if (!userSettings.TryGetValue(s.OperatorId, out mine)) userSettings[s.OperatorId] = mine = new JObject();
                if (save)
                {
                    if (!(body is JObject) || !body.HasValues) return new JObject { ["code"] = ParamError, ["error"] = "no settings" };
                    mine.Merge(body);
                }
                return new JObject { ["code"] = 0, ["data"] = mine.DeepClone() };
            }
        }
    }
}
