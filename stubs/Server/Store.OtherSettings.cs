// Stand-in for the vendor's HTTP server: settings read and saved through the settings page's other
// endpoints (/api/Setting/*, /api/Users/*, /settings/*, /services/ClientSetting/*,
// /PCChat/*, /User/*UserSetting, /JSResult/*). One store of settings per account, and one per operator
// for the operator's own; a read gives the account's settings with the operator's over them.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, JObject> j11Settings = new Dictionary<string, JObject>();

        JObject J11Scope(OpSession s, bool own)
        {
            string key = own ? s.AccountId + "/op/" + s.OperatorId : s.AccountId.ToString();
            JObject o;
            if (!j11Settings.TryGetValue(key, out o)) j11Settings[key] = o = new JObject();
            return o;
        }

        /// <summary>A body sent as JSON text inside a JSON string (HttpPost_WithAuth given a string) read as the object it holds.</summary>
        static JObject J11Body(JToken body)
        {
            if (body != null && body.Type == JTokenType.String)
            {
                try { body = JToken.Parse((string)body); } catch (Newtonsoft.Json.JsonException) { return null; }
            }
            return body as JObject;
        }

        /// <summary>Read: {name} gives that setting's value, else all of them → {codeKey: 0, dataKey: value} or {codeKey: DataError, message}.</summary>
        public JObject SettingsRead(OpSession s, JToken body, string codeKey, string dataKey)
        {
            lock (gate)
            {
                JObject all = (JObject)J11Scope(s, false).DeepClone();
                all.Merge(J11Scope(s, true));
                string name = Program.Str(J11Body(body), "name");
                if (name == null) return new JObject { [codeKey] = 0, [dataKey] = all };
                if (all[name] == null) return new JObject { [codeKey] = DataError, ["message"] = "no such setting: " + name };
                return new JObject { [codeKey] = 0, [dataKey] = all[name] };
            }
        }

        /// <summary>Save: {name, value} sets one setting, any other object sets each of its fields (but hashthis) → {codeKey: 0, dataKey: the scope's settings}; nothing to save is a ParamError.</summary>
        public JObject SettingsSave(OpSession s, JToken body, bool own, string codeKey, string dataKey)
        {
            lock (gate)
            {
                JObject o = J11Body(body);
                JProperty[] fields = o == null ? new JProperty[0] : o.Properties().Where(p => p.Name != "hashthis").ToArray();
                if (fields.Length == 0) return new JObject { [codeKey] = ParamError, ["message"] = "no settings given" };
                JObject scope = J11Scope(s, own);
                if (fields.Length == 2 && o["name"] != null && o["value"] != null) scope[(string)o["name"]] = o["value"].DeepClone();
                else foreach (JProperty p in fields) scope[p.Name] = p.Value.DeepClone();
                return new JObject { [codeKey] = 0, [dataKey] = scope.DeepClone() };
            }
        }
    }
}
