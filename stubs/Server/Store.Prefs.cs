// Stand-in for the vendor's HTTP server: the settings window's preferences.
// Kept per operator: notification settings (by name), the message do-not-disturb, the saved
// settings (hotkeys in the main window's "modifiers|key" form, general and privacy settings, user
// settings) and the chat backgrounds uploaded; per account: feedback. The colour schemes and clauses
// are seeded here, the client versions come from data.json; every answer is computed from them and
// what was sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        const int UpdateNotFound = 6002;   // EnumErrorCode.applet_temp_not_found
        const int GeneralError = 1000;     // EnumErrorCode.error

        readonly Dictionary<string, JObject> prefs = new Dictionary<string, JObject>();
        readonly List<JObject> feedbacks = new List<JObject>();
        readonly List<JObject> updates = new List<JObject>();

        readonly JArray colorSchemes = new JArray
        {
            new JObject { ["id"] = 1, ["name"] = "经典蓝", ["main"] = "#1e88e5", ["bubble"] = "#e3f2fd" },
            new JObject { ["id"] = 2, ["name"] = "清新绿", ["main"] = "#43a047", ["bubble"] = "#e8f5e9" },
            new JObject { ["id"] = 3, ["name"] = "暗夜黑", ["main"] = "#212121", ["bubble"] = "#424242" },
        };

        // data.json's client versions, oldest first (the main window's update checks read them too)
        JArray versions => (JArray)data["clientversions"];

        readonly Dictionary<string, JObject> clauses = new Dictionary<string, JObject>
        {
            ["/users/clause"] = new JObject { ["title"] = "服务条款", ["version"] = "2026-01", ["content"] = "使用本软件即表示同意以下条款……" },
            ["/users/clause/child"] = new JObject { ["title"] = "儿童隐私保护条款", ["version"] = "2026-01", ["content"] = "我们重视未成年人的个人信息保护……" },
        };

        /// <summary>The operator's part (notify, settings, nodisturb, backgrounds) of the preferences.</summary>
        JObject PrefPart(OpSession s, string part)
        {
            string key = s.AccountId + "/" + s.OperatorId;
            if (!prefs.TryGetValue(key, out JObject all)) prefs[key] = all = new JObject();
            if (!(all[part] is JObject p)) all[part] = p = new JObject();
            return p;
        }

        static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>POST /Account/SetNotifySetting {timestamp, sign: md5(accountid + setting), type, content: "{username, setting, timestamp, content}"} → {code, data: the operator's notification settings}.</summary>
        public JObject SetNotifySetting(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject content;
                try { content = JObject.Parse(Program.Str(body, "content") ?? ""); }
                catch (Exception) { return new JObject { ["code"] = ParamError, ["error"] = "content is not a JSON object" }; }
                string setting = Program.Str(content, "setting");
                if (string.IsNullOrEmpty(setting)) return new JObject { ["code"] = ParamError, ["error"] = "setting is required" };
                if (Program.Str(body, "sign") != Md5Hex(s.AccountId + setting)) return new JObject { ["code"] = ParamError, ["error"] = "sign is wrong" };
                JObject notify = PrefPart(s, "notify");
                notify[setting] = new JObject { ["type"] = body["type"], ["content"] = content["content"] };
                return new JObject { ["code"] = 0, ["data"] = notify.DeepClone() };
            }
        }

        /// <summary>POST /Account/GetNotifySetting {setting?} → {code, data: that setting, or all of them}.</summary>
        public JObject GetNotifySetting(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject notify = PrefPart(s, "notify");
                string setting = Program.Str(body, "setting");
                if (string.IsNullOrEmpty(setting)) return new JObject { ["code"] = 0, ["data"] = notify.DeepClone() };
                if (notify[setting] == null) return new JObject { ["code"] = DataError, ["error"] = "no such setting" };
                return new JObject { ["code"] = 0, ["data"] = notify[setting].DeepClone() };
            }
        }

        /// <summary>POST /api/settings/SaveMsgNoDisturb {enable, start, end} → {code, data: the stored setting}; start and end are HH:mm.</summary>
        public JObject SaveMsgNoDisturb(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                if (b == null || !b.HasValues) return new JObject { ["code"] = ParamError, ["error"] = "nothing to save" };
                foreach (string k in new[] { "start", "end" })
                    if (b[k] != null && !TimeSpan.TryParseExact((string)b[k], "hh\\:mm", null, out _))
                        return new JObject { ["code"] = ParamError, ["error"] = k + " must be HH:mm" };
                JObject d = PrefPart(s, "nodisturb");
                d.Merge(b);
                return new JObject { ["code"] = 0, ["data"] = d.DeepClone() };
            }
        }

        /// <summary>
        /// POST /api/settings/save, /api/settings/SaveScreenShotSetting, /api/usersetting/set,
        /// /Account/SSSaveSoftSettingInfo {name: value, …} → {code, data: the operator's settings}.
        /// Hotkeys (HotKey*) must be "modifiers|key", both positive numbers, as the main window reads them.
        /// </summary>
        public JObject SaveSettings(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                if (b == null || !b.HasValues) return new JObject { ["code"] = ParamError, ["error"] = "nothing to save" };
                foreach (JProperty p in b.Properties().Where(p => p.Name.StartsWith("HotKey", StringComparison.OrdinalIgnoreCase)))
                {
                    string[] parts = ((string)p.Value ?? "").Split('|');
                    if (parts.Length != 2 || !parts.All(x => int.TryParse(x, out int n) && n > 0))
                        return new JObject { ["code"] = ParamError, ["error"] = p.Name + " must be modifiers|key" };
                }
                JObject settings = PrefPart(s, "settings");
                settings.Merge(b);
                return new JObject { ["code"] = 0, ["data"] = settings.DeepClone() };
            }
        }

        /// <summary>POST /api/usersetting/get, /Account/GetSoftSettingInfo → {code, data: the operator's settings}.</summary>
        public JObject GetSettings(OpSession s)
        {
            lock (gate) return new JObject { ["code"] = 0, ["data"] = PrefPart(s, "settings").DeepClone() };
        }

        /// <summary>POST /v1/color_scheme/search {id} → {code, data: the scheme}; {page, size, keyword} → {code, data: {list, total}}.</summary>
        public JObject ColorSchemes(JToken body)
        {
            string id = Program.Str(body, "id");
            if (!string.IsNullOrEmpty(id))
            {
                JToken one = colorSchemes.FirstOrDefault(c => (string)c["id"] == id);
                return one == null ? new JObject { ["code"] = DataError, ["error"] = "no such scheme" } : new JObject { ["code"] = 0, ["data"] = one.DeepClone() };
            }
            string keyword = Program.Str(body, "keyword") ?? "";
            return new JObject { ["code"] = 0, ["data"] = Page(colorSchemes.Where(c => ((string)c["name"]).Contains(keyword)), body) };
        }

        /// <summary>{list: the page'th slice of size (page from 1, size 10 when none), total}.</summary>
        static JObject Page(IEnumerable<JToken> items, JToken body)
        {
            var all = items.ToList();
            body = body as JObject;
            int page = Math.Max(1, (int?)body?["page"] ?? 1), size = (int?)body?["size"] ?? 0;
            if (size <= 0) size = 10;
            return new JObject { ["list"] = new JArray(all.Skip((page - 1) * size).Take(size).Select(x => x.DeepClone())), ["total"] = all.Count };
        }

        /// <summary>POST /settings/user.php?action=ChangeBgImage&amp;istmp=&amp;length= (a file) → {ret, ohterUrl}: kept as the operator's background unless istmp.</summary>
        public JObject ChangeBgImage(OpSession s, HttpListenerRequest req, byte[] raw)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { ["ret"] = ParamError, ["msg"] = "no file" };
            lock (gate)
            {
                if (!string.Equals(req.QueryString["istmp"], "true", StringComparison.OrdinalIgnoreCase))
                {
                    JObject bgs = PrefPart(s, "backgrounds");
                    int id = bgs.Count + 1;
                    int.TryParse(req.QueryString["length"], out int length);
                    bgs[id.ToString()] = new JObject { ["id"] = id, ["url"] = f["url"], ["name"] = f["name"], ["length"] = length };
                }
                return new JObject { ["ret"] = 0, ["ohterUrl"] = f["url"] };
            }
        }

        /// <summary>POST /meet/bg/getDiy {page, size} → {code, data: {list: the operator's backgrounds, total}}.</summary>
        public JObject DiyBackgrounds(OpSession s, JToken body)
        {
            lock (gate) return new JObject { ["code"] = 0, ["data"] = Page(PrefPart(s, "backgrounds").Properties().Select(p => p.Value), body) };
        }

        /// <summary>POST /CheckConnectStatus → {code, result: who asked, from where, when}.</summary>
        public JObject CheckConnect(OpSession s, HttpListenerRequest req)
        {
            return new JObject
            {
                ["code"] = 0,
                ["result"] = new JObject { ["status"] = "connected", ["operatorid"] = s.OperatorId, ["ip"] = req.RemoteEndPoint.Address.ToString(), ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }
            };
        }

        JObject LatestVersion => (JObject)versions.Last;

        static Version Ver(string v)
        {
            return Version.TryParse(v ?? "", out Version r) ? r : null;
        }

        /// <summary>
        /// The version replies, each in its caller's envelope: getLastedInfo {errorCode, errorMessage},
        /// check / beginUpdate / getVersionInfo {code, data}, GetLastAppVersion {code, result}.
        /// </summary>
        public JObject VersionInfo(OpSession s, string action, JToken body)
        {
            lock (gate)
            {
                JObject latest = (JObject)LatestVersion.DeepClone();
                string asked = body?.Type == JTokenType.String ? (string)body : Program.Str(body, "version");
                Version v = Ver(asked);
                switch (action)
                {
                    case "getlastedinfo":
                        latest["hasNew"] = v == null || v < Ver((string)latest["version"]);
                        return new JObject { ["errorCode"] = 0, ["errorMessage"] = latest };
                    case "check":
                        if (v == null) return new JObject { ["code"] = ParamError, ["error"] = "version is required" };
                        return new JObject { ["code"] = v < Ver((string)latest["version"]) ? 0 : GeneralError, ["data"] = latest };
                    case "beginupdate":
                        if (v == null) return new JObject { ["code"] = ParamError, ["error"] = "version is required" };
                        if (!versions.Any(x => Ver((string)x["version"]) == v)) return new JObject { ["code"] = UpdateNotFound, ["error"] = "no such version" };
                        updates.Add(new JObject { ["operatorid"] = s.OperatorId, ["version"] = asked, ["time"] = DateTime.Now });
                        return new JObject { ["code"] = 0, ["data"] = new JObject { ["version"] = asked, ["count"] = updates.Count } };
                    case "getversioninfo":
                        return new JObject { ["code"] = 0, ["data"] = new JObject { ["latest"] = latest, ["versions"] = versions.DeepClone() } };
                    default:
                        if (v == null) return new JObject { ["code"] = ParamError, ["error"] = "version is required" };
                        return new JObject { ["code"] = 0, ["result"] = new JObject { ["latest"] = latest, ["hasNew"] = v < Ver((string)latest["version"]) } };
                }
            }
        }

        /// <summary>POST /download/new guid=… (a form) → {code: {version}, version: [newest first]}; no guid: none.</summary>
        public JObject DownloadNew(string form)
        {
            string guid = (form ?? "").Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0] == "guid").Select(p => WebUtility.UrlDecode(p[1])).FirstOrDefault();
            if (string.IsNullOrEmpty(guid)) return null;
            lock (gate)
                return new JObject { ["code"] = new JObject { ["version"] = LatestVersion["version"] }, ["version"] = new JArray(versions.Reverse().Select(x => x.DeepClone())) };
        }

        /// <summary>POST /users/clause, /users/clause/child → {error, data: the clause}.</summary>
        public JObject Clause(string path)
        {
            return clauses.TryGetValue(path, out JObject c) ? new JObject { ["error"] = 0, ["data"] = c.DeepClone() } : new JObject { ["error"] = DataError };
        }

        /// <summary>
        /// Feedback kept for the account: /api/feedback/add {feedbackContent, feedbackContact} →
        /// {errorCode, errorMessage}; /user/commit_feedback {content, contact} → {code, obj} (code 1000 refused).
        /// </summary>
        public JObject Feedback(OpSession s, JToken body, bool commit)
        {
            lock (gate)
            {
                string content = Program.Str(body, commit ? "content" : "feedbackContent");
                if (string.IsNullOrWhiteSpace(content))
                    return commit ? new JObject { ["code"] = GeneralError, ["obj"] = "content is required" } : new JObject { ["errorCode"] = ParamError, ["errorMessage"] = "反馈内容不能为空" };
                var item = new JObject
                {
                    ["id"] = feedbacks.Count + 1, ["accountid"] = s.AccountId, ["operatorid"] = s.OperatorId, ["content"] = content,
                    ["contact"] = Program.Str(body, commit ? "contact" : "feedbackContact"), ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                feedbacks.Add(item);
                int count = feedbacks.Count(f => (int)f["accountid"] == s.AccountId);
                return commit ? new JObject { ["code"] = 0, ["obj"] = item.DeepClone() } : new JObject { ["errorCode"] = 0, ["errorMessage"] = "感谢您的反馈（第" + count + "条）" };
            }
        }
    }
}
