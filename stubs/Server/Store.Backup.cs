// Stand-in for the vendor's HTTP server: the settings window's history backup, the group-chat
// settings and the insurance list. A backup is kept as a file of the account (the file log
// lists it), each group setting per account, and the insurance items come from data.json ("insurance").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, JObject> groupSettings = new Dictionary<string, JObject>();

        /// <summary>POST /api/sql/backup_sql {name, data} → {code, data: the kept file}: kept in the account's file log
        /// (/Setting/GetFileLog lists it, /files/{savename} gives it back). JSSettings.BackupHistory.cs sends the name under
        /// Setting.String7, a message text, so the name is the field beside data.</summary>
        public JObject Backup(OpSession s, HttpListenerRequest req, JToken json)
        {
            JObject body = RecordBody(json);
            string data = (string)body["data"];
            string name = body.Properties().Where(p => p.Name != "data").Select(p => p.Value.ToString()).FirstOrDefault();
            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(name)) return new JObject { ["code"] = ParamError, ["error"] = "name and data are required" };
            string savename = Guid.NewGuid().ToString("N") + Path.GetExtension(name);
            Directory.CreateDirectory(uploadDir);
            File.WriteAllText(Path.Combine(uploadDir, savename), data, Encoding.UTF8);
            lock (gate)
            {
                JObject f = new JObject { ["id"] = ++recordSeq, ["name"] = name, ["url"] = "http://" + req.Url.Authority + "/files/" + savename, ["size"] = data.Length, ["operatorid"] = s.OperatorId, ["time"] = Now(DateTime.Now) };
                RecordList(s, "files").Add(f);
                return new JObject { ["code"] = 0, ["data"] = f.DeepClone() };
            }
        }

        /// <summary>POST /User/RoomBanned, /User/ModifyMessage {ServerId, …} (the group's settings, JSSettings.GroupBanNotice.cs {Code, ServerId})
        /// and /systemset/verifymodify, /systemset/groupinvitemodify {…} (the account's, JSSettings.VerifyGroupInvite.cs {code}):
        /// what is sent is kept over what was, the reply carries it; a group without ServerId or nothing sent is refused.</summary>
        public JObject GroupSetting(OpSession s, string name, string codeKey, JToken json)
        {
            JObject body = RecordBody(json);
            string id = name == "group" ? (string)body["ServerId"] : name;
            if (string.IsNullOrEmpty(id) || !body.HasValues) return new JObject { [codeKey] = ParamError, ["ErrorInfo"] = "nothing to keep" };
            lock (gate)
            {
                JObject kept;
                if (!groupSettings.TryGetValue(s.AccountId + "/" + name + "/" + id, out kept)) groupSettings[s.AccountId + "/" + name + "/" + id] = kept = new JObject();
                kept.Merge(body);
                return new JObject { [codeKey] = 0, ["ServerId"] = body["ServerId"], ["data"] = kept.DeepClone() };
            }
        }

        /// <summary>POST /Insurance/GetPaging {page, size} → {code, data: {total, list}}: the account's insurance items, that page of
        /// them (JSSettings.SecuritySafe.cs); a request without a page size is refused.</summary>
        public JObject InsurancePage(OpSession s, JToken json)
        {
            JObject body = RecordBody(json);
            if (((int?)body["size"] ?? 0) < 1) return new JObject { ["code"] = ParamError, ["error"] = "size is required" };
            lock (gate) return new JObject { ["code"] = 0, ["data"] = RecordPage(Arr("insurance").Where(i => InAccount(i, s.AccountId)), body, "page", "size", "list") };
        }
    }
}
