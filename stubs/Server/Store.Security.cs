// Stand-in for the vendor's HTTP server: login security, authorization codes and the user list.
// The operator's security settings (/api/appsettingapi/SettingChangeLoginLock) and
// the devices its logins report (clientid, mac, version: not active until /runtimeInfo/active); the
// function authorization codes the account holds (data.json, accounts[].authcodes); the account's
// operators as a paged user list (/api/User/GetPageList).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<int, JObject> securitySettings = new Dictionary<int, JObject>();
        readonly List<JObject> devices = new List<JObject>();

        /// <summary>Called by Login: the device the login names (its clientid) is kept for the operator, first seen not active.</summary>
        void LoginDevice(OpSession s, JObject b)
        {
            string clientid = Program.Str(b, "clientid");
            if (string.IsNullOrEmpty(clientid)) return;
            JObject d = devices.FirstOrDefault(x => (int)x["operatorid"] == s.OperatorId && (string)x["clientid"] == clientid);
            if (d == null) devices.Add(d = new JObject { ["id"] = devices.Count + 1, ["operatorid"] = s.OperatorId, ["operatorname"] = s.Operator["operatorname"], ["clientid"] = clientid, ["active"] = 0, ["firstlogin"] = Now(s.LoginTime) });
            d["mac"] = Program.Str(b, "mac");
            d["version"] = Program.Str(b, "version");
            d["lastlogin"] = Now(s.LoginTime);
        }

        /// <summary>POST /api/appsettingapi/SettingChangeLoginLock {field: value…} → {retCode, data: the operator's security settings}; nothing sent is refused.</summary>
        public JObject LoginLock(OpSession s, JToken body)
        {
            lock (gate)
            {
                if (!(body is JObject) || !body.HasValues) return new JObject { ["retCode"] = ParamError, ["retMsg"] = "no settings" };
                JObject mine;
                if (!securitySettings.TryGetValue(s.OperatorId, out mine)) securitySettings[s.OperatorId] = mine = new JObject();
                mine.Merge(body);
                return new JObject { ["retCode"] = 0, ["data"] = mine.DeepClone() };
            }
        }

        /// <summary>POST /runtimeInfo/getNoActiveBindPage {page, size} → {code, data: {list, total}}: the operator's devices not active yet.</summary>
        public JObject NoActiveDevices(OpSession s, JToken body)
        {
            lock (gate) return new JObject { ["code"] = 0, ["data"] = Page(devices.Where(d => (int)d["operatorid"] == s.OperatorId && (int)d["active"] == 0), body) };
        }

        /// <summary>POST /runtimeInfo/active {id} → {code, data: the device, now active}; an id that is not one of the operator's devices is refused.</summary>
        public JObject ActivateDevice(OpSession s, JToken body)
        {
            lock (gate)
            {
                int id = (int?)(body as JObject)?["id"] ?? 0;
                JObject d = devices.FirstOrDefault(x => (int)x["id"] == id && (int)x["operatorid"] == s.OperatorId);
                if (d == null) return new JObject { ["code"] = ParamError, ["error"] = "no such device" };
                d["active"] = 1;
                d["activetime"] = Now(DateTime.Now);
                return new JObject { ["code"] = 0, ["data"] = d.DeepClone() };
            }
        }

        /// <summary>POST /cmdSysSettings/getFunctionAuthCode {eFunction[, authCode]} → {code, data: {eFunction, authCode}}: with an authCode,
        /// that code if the account holds it (for that function, when one is named), else refused; without, the account's code for the function.</summary>
        public JObject FunctionAuthCode(OpSession s, JToken body)
        {
            lock (gate)
            {
                string code = Program.Str(body, "authCode"), function = Program.Str(body, "eFunction");
                JObject held = (Account(s.AccountId)["authcodes"] as JArray ?? new JArray()).OfType<JObject>()
                    .FirstOrDefault(c => (code == null || (string)c["authCode"] == code) && (function == null || (string)c["eFunction"] == function));
                if (held == null || (code == null && function == null)) return new JObject { ["code"] = ParamError, ["error"] = "wrong authorization code" };
                return new JObject { ["code"] = 0, ["data"] = held.DeepClone() };
            }
        }

        /// <summary>POST /api/User/GetPageList {page, size, keyword} → {errcode, data: {list, total}}: the account's operators whose name,
        /// friendly name or job number holds the keyword.</summary>
        public JObject UserPageList(OpSession s, JToken body)
        {
            lock (gate)
            {
                string keyword = Program.Str(body, "keyword") ?? "";
                var ops = Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId)
                    .Where(o => new[] { "operatorname", "friendlyname", "jobnum" }.Any(k => ((string)o[k] ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0));
                return new JObject { ["errcode"] = 0, ["data"] = Page(ops.Select(OperatorItem), body) };
            }
        }
    }
}
