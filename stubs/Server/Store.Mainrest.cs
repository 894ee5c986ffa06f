// Stand-in for the vendor's HTTP server: the rest of the main window. The page-driven
// log-outs end the operator's sid; the client version data (the newest version and its files); the
// operator's own name, profile, avatar, phone, password e-mail and lock state; friends, friend
// applications and enterprise members; the new-notice check; a SQLite database per account that the
// page's remote SQL runs on (seeded with the account's operators and notices); the Excel import's
// rows; the page's generic passthrough values; uploads through the file picker.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        // the version data the update checks read: the newest of data.json's client versions
        string RestNewestVersion => (string)LatestVersion["version"];
        IEnumerable<string> RestUpdateFiles => LatestVersion["files"].Values<string>();

        readonly Dictionary<int, bool> restLocked = new Dictionary<int, bool>();
        readonly List<JObject> restFriends = new List<JObject>();
        readonly List<JObject> restApplies = new List<JObject>();
        readonly List<JObject> restMembers = new List<JObject>();
        readonly List<JObject> restImports = new List<JObject>();
        readonly Dictionary<string, JToken> restValues = new Dictionary<string, JToken>();
        readonly Dictionary<int, SQLiteConnection> restDbs = new Dictionary<int, SQLiteConnection>();
        readonly Dictionary<string, List<string>> restGroups = new Dictionary<string, List<string>>();
        readonly Dictionary<int, List<JObject>> restParams = new Dictionary<int, List<JObject>>();
        readonly List<JObject> restForms = new List<JObject>();

        // a JSON text posted as a JSON string (JSMain.UserUpdate.cs) reads as the object it holds
        static JObject Body(JToken body) { return body != null && body.Type == JTokenType.String ? JObject.Parse((string)body) : body as JObject ?? new JObject(); }

        /// <summary>//login/LoginOut, /chatopt/UserLogOut, /usr/Logout: the operator's sid ends; the reply in the caller's envelope.</summary>
        public JObject RestLogout(OpSession s, string style)
        {
            Logout(s);
            JObject r = style == "errcode" ? new JObject { ["errcode"] = 0, ["errmsg"] = "" } : new JObject { ["code"] = 0 };
            r["data"] = new JObject { ["operatorid"] = s.OperatorId, ["sid"] = s.Sid };
            return r;
        }

        static int[] RestVersion(string v)
        {
            return (v ?? "").Split('.').Select(p => { int n; return int.TryParse(p, out n) ? n : 0; }).Concat(new[] { 0, 0, 0 }).Take(3).ToArray();
        }

        bool RestOlder(string current)
        {
            int[] a = RestVersion(current), b = RestVersion(RestNewestVersion);
            for (int i = 0; i < 3; i++) if (a[i] != b[i]) return a[i] < b[i];
            return false;
        }

        /// <summary>/api/getVersionOfWindowsByCurrent {currentVersionNumber}: code 0 with both numbers when a newer version exists, else 1.</summary>
        public JObject RestVersionOfWindows(JToken body)
        {
            string current = Program.Str(body, "currentVersionNumber") ?? Program.Str(body, "version");
            if (string.IsNullOrEmpty(current)) return new JObject { ["code"] = ParamError, ["error"] = "currentVersionNumber is required" };
            if (!RestOlder(current)) return new JObject { ["code"] = 1, ["error"] = "no newer version" };
            return new JObject { ["code"] = 0, ["data"] = new JObject { ["currentVersionNumber"] = current, ["newVersionNumber"] = RestNewestVersion } };
        }

        /// <summary>/Other/IsUpdate {version}: {code, data: {update, version}}.</summary>
        public JObject RestIsUpdate(JToken body)
        {
            string current = Program.Str(body, "version") ?? Program.Str(body, "currentVersionNumber");
            return new JObject { ["code"] = 0, ["data"] = new JObject { ["update"] = RestOlder(current), ["version"] = RestNewestVersion } };
        }

        /// <summary>/api/Common/IsTelsaRen: this is the product's server, with its newest version.</summary>
        public JObject RestIsServer()
        {
            return new JObject { ["ErrorCode"] = 0, ["RESULT_KEY"] = new JObject { ["server"] = true, ["version"] = RestNewestVersion } };
        }

        /// <summary>/api/Common/DownloadFilesNeedByUpdate {version}: the files to fetch when the version is older than the newest.</summary>
        public JObject RestUpdateFileList(JToken body)
        {
            string current = Program.Str(body, "version") ?? Program.Str(body, "currentVersionNumber");
            var files = RestOlder(current) ? RestUpdateFiles.Select(f => new JObject { ["name"] = f, ["url"] = "/update/" + RestNewestVersion + "/" + f }) : Enumerable.Empty<JObject>();
            return new JObject { ["ErrorCode"] = 0, ["RESULT_KEY"] = new JArray(files) };
        }

        /// <summary>/api/my/operatorname {directory: name}: the operator's shown name changed.</summary>
        public JObject RestOperatorName(OpSession s, JToken body)
        {
            lock (gate)
            {
                string name = Program.Str(body, "directory");
                if (string.IsNullOrWhiteSpace(name) || name.Length > 32) return new JObject { ["code"] = 1014, ["error"] = "operator name invalid" };
                s.Operator["friendlyname"] = name.Trim();
                return new JObject { ["code"] = 0 };
            }
        }

        /// <summary>/userupdate.action {field: value, …}: the operator's profile fields that are sent change; data is the profile.</summary>
        public JObject RestUserUpdate(OpSession s, JToken body)
        {
            lock (gate)
            {
                // JSMain.UserUpdate.cs posts the page's JSON text as a JSON string
                JObject b = Body(body);
                if (!b.Properties().Any()) return new JObject { ["code"] = ParamError, ["error"] = "nothing to update" };
                foreach (JProperty p in b.Properties().Where(p => p.Name != "password" && p.Name != "id" && p.Name != "accountid"))
                    s.Operator[p.Name] = p.Value.DeepClone();
                JObject profile = (JObject)s.Operator.DeepClone();
                profile.Remove("password");
                return new JObject { ["code"] = 0, ["data"] = profile };
            }
        }

        /// <summary>/upload.ashx (multipart): the file kept; it becomes the operator's avatar.</summary>
        public JObject RestAvatarUpload(OpSession s, HttpListenerRequest req, byte[] raw)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { ["code"] = ParamError, ["error"] = "no file" };
            lock (gate) s.Operator["avatar"] = f["url"];
            return new JObject { ["code"] = 0, ["avatarurl"] = f["url"] };
        }

        /// <summary>/BandPhone {code, phone}: the phone bound to the operator (a six-digit code is required).</summary>
        public JObject RestBandPhone(OpSession s, JToken body)
        {
            lock (gate)
            {
                string phone = Program.Str(body, "phone"), code = Program.Str(body, "code");
                if (string.IsNullOrEmpty(phone) || code == null || code.Length != 6) return new JObject { ["errorCode"] = ParamError, ["error"] = "phone and code are required" };
                if (Arr("operators").Any(o => o != s.Operator && (string)o["phone"] == phone)) return new JObject { ["errorCode"] = 1020, ["error"] = "phone already bound" };
                s.Operator["phone"] = phone;
                return new JObject { ["errorCode"] = 0, ["data"] = new JObject { ["phone"] = phone, ["operatorid"] = s.OperatorId } };
            }
        }

        /// <summary>/CheckPhoneExist {phone}: whether an operator has it bound.</summary>
        public JObject RestCheckPhone(JToken body)
        {
            lock (gate)
            {
                string phone = Program.Str(body, "phone");
                if (string.IsNullOrEmpty(phone)) return new JObject { ["errorCode"] = ParamError, ["phone"] = "" };
                return new JObject { ["errorCode"] = 0, ["phone"] = phone, ["exist"] = Arr("operators").Any(o => (string)o["phone"] == phone) };
            }
        }

        /// <summary>/GetVerifyCode: a fresh code kept for the operator (the client adds its local setting).</summary>
        public JObject RestVerifyCode(OpSession s)
        {
            lock (gate)
            {
                string code = new Random().Next(100000, 999999).ToString();
                s.Operator["verifycode"] = code;
                return new JObject { ["r"] = 0, ["code"] = code, ["expire"] = 300 };
            }
        }

        /// <summary>/VerifyCreoAndSendPwdUpdateEmail {code}: with the kept code, a password mail to the operator's e-mail is queued.</summary>
        public JObject RestPwdMail(OpSession s, JToken body)
        {
            lock (gate)
            {
                string code = Program.Str(body, "code");
                if (string.IsNullOrEmpty(code) || code != (string)s.Operator["verifycode"]) return new JObject { ["r"] = 1015, ["error"] = "verify code is wrong" };
                s.Operator.Remove("verifycode");
                s.Operator["pwdmails"] = ((int?)s.Operator["pwdmails"] ?? 0) + 1;
                return new JObject { ["r"] = 0, ["data"] = new JObject { ["email"] = s.Operator["email"], ["sent"] = s.Operator["pwdmails"] } };
            }
        }

        /// <summary>/Account/Lock, /Account/Unlock {password}, /Home/Login {name, password}: the screen lock of the operator.</summary>
        public JObject RestLock(OpSession s, JToken body, string action)
        {
            lock (gate)
            {
                string pwd = Program.Str(body, "password");
                if (action == "lock") { restLocked[s.OperatorId] = true; return new JObject { ["code"] = 0 }; }
                if (pwd != (string)s.Operator["password"] || (action == "login" && !string.Equals(Program.Str(body, "name"), (string)s.Operator["operatorname"], StringComparison.OrdinalIgnoreCase)))
                    return new JObject { ["code"] = PasswordError, ["error"] = "password is wrong" };
                restLocked[s.OperatorId] = false;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["operatorid"] = s.OperatorId, ["locked"] = false } };
            }
        }

        public bool RestIsLocked(int operatorId) { lock (gate) { bool v; return restLocked.TryGetValue(operatorId, out v) && v; } }

        /// <summary>/MrMessage/DoCheckNewMsg_WithAuth {lastid}: the notices of the account after lastid.</summary>
        public JObject RestNewNotices(OpSession s, JToken body)
        {
            lock (gate)
            {
                int last = (int?)Body(body)["lastid"] ?? 0;
                var list = Arr("notices").Where(n => InAccount(n, s.AccountId) && ((int?)n["id"] ?? 0) > last).ToList();
                return new JObject { ["code"] = 0, ["count"] = list.Count, ["data"] = new JArray(list.Select(n => n.DeepClone())) };
            }
        }

        /// <summary>Friends (Res.Server.URL paths, /Friend/SendFriendApply, /MrFriend/*, /Enterprise/CreateEnterpriseMember).</summary>
        public JObject RestFriend(OpSession s, JToken body, string action, string codeKey)
        {
            lock (gate)
            {
                JObject b = Body(body);
                string user = Program.Str(b, "userid") ?? Program.Str(b, "friendid") ?? Program.Str(b, "qrcode") ?? Program.Str(b, "number") ?? Program.Str(b, "phone");
                Func<int, string, JObject> fail = (c, t) => new JObject { [codeKey] = c, ["error"] = t };
                switch (action)
                {
                    case "member":
                        string name = Program.Str(b, "name") ?? Program.Str(b, "operatorname");
                        if (string.IsNullOrEmpty(name)) return fail(ParamError, "name is required");
                        if (restMembers.Any(m => (int)m["accountid"] == s.AccountId && (string)m["name"] == name)) return fail(1016, "member exists");
                        JObject member = new JObject { ["id"] = restMembers.Count + 1, ["accountid"] = s.AccountId, ["name"] = name, ["phone"] = Program.Str(b, "phone") ?? "" };
                        restMembers.Add(member);
                        return new JObject { [codeKey] = 0, ["data"] = member.DeepClone() };
                    case "apply":
                    case "invite":
                        if (string.IsNullOrEmpty(user)) return fail(ParamError, "userid is required");
                        JObject apply = new JObject { ["id"] = restApplies.Count + 1, ["from"] = s.OperatorId, ["to"] = user, ["kind"] = action, ["message"] = Program.Str(b, "message") ?? "" };
                        restApplies.Add(apply);
                        return new JObject { [codeKey] = 0, ["data"] = apply.DeepClone() };
                    case "add":
                        if (string.IsNullOrEmpty(user)) return fail(ParamError, "qrcode is required");
                        if (restFriends.Any(f => (int)f["operatorid"] == s.OperatorId && (string)f["friendid"] == user)) return fail(1016, "already a friend");
                        JObject friend = new JObject { ["operatorid"] = s.OperatorId, ["friendid"] = user };
                        restFriends.Add(friend);
                        return new JObject { [codeKey] = 0, ["data"] = new JArray(restFriends.Where(f => (int)f["operatorid"] == s.OperatorId).Select(f => f.DeepClone())) };
                    case "delete":
                        int n = restFriends.RemoveAll(f => (int)f["operatorid"] == s.OperatorId && (string)f["friendid"] == user);
                        if (n == 0) return fail(1017, "not a friend");
                        return new JObject { [codeKey] = 0, ["data"] = new JArray(restFriends.Where(f => (int)f["operatorid"] == s.OperatorId).Select(f => f.DeepClone())) };
                    default:
                        return new JObject { [codeKey] = 0, ["data"] = new JArray(restFriends.Where(f => (int)f["operatorid"] == s.OperatorId).Select(f => f.DeepClone())) };
                }
            }
        }

        public int RestFriendCount(int operatorId) { lock (gate) return restFriends.Count(f => (int)f["operatorid"] == operatorId); }
        public int RestApplyCount() { lock (gate) return restApplies.Count; }

        /// <summary>The account's database: operators(id, operatorname, friendlyname, groupid) and notices(id, title, content).</summary>
        SQLiteConnection RestDb(int acc)
        {
            SQLiteConnection db;
            if (restDbs.TryGetValue(acc, out db)) return db;
            db = new SQLiteConnection("Data Source=:memory:");
            db.Open();
            Exec(db, "create table operators(id integer primary key, operatorname text, friendlyname text, groupid integer)");
            Exec(db, "create table notices(id integer primary key, title text, content text)");
            foreach (JObject o in Arr("operators").Where(o => InAccount(o, acc)))
                Exec(db, "insert into operators values(@id, @name, @fname, @gid)", ("@id", (object)(int)o["id"]), ("@name", (string)o["operatorname"]), ("@fname", (string)o["friendlyname"]), ("@gid", (object)(int?)o["groupid"]));
            foreach (JObject n in Arr("notices").Where(n => InAccount(n, acc)))
                Exec(db, "insert into notices values(@id, @title, @content)", ("@id", (object)(int)n["id"]), ("@title", (string)n["title"]), ("@content", (string)n["content"]));
            restDbs[acc] = db;
            return db;
        }

        static void Exec(SQLiteConnection db, string sql, params (string, object)[] ps)
        {
            using (var cmd = new SQLiteCommand(sql, db))
            {
                foreach (var p in ps) cmd.Parameters.AddWithValue(p.Item1, p.Item2 ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>/api/sqlite|mysql/execute_sql {sql}: the statement runs on the account's database; data is its rows, or the count it changed.</summary>
        public JObject RestSql(OpSession s, JToken body)
        {
            lock (gate)
            {
                string sql = Program.Str(body, "sql") ?? Program.Str(body, "Sql");
                if (string.IsNullOrWhiteSpace(sql)) return new JObject { ["code"] = ParamError, ["error"] = "sql is required" };
                try
                {
                    using (var cmd = new SQLiteCommand(sql, RestDb(s.AccountId)))
                    using (var reader = cmd.ExecuteReader())
                    {
                        var rows = new JArray();
                        while (reader.Read())
                        {
                            var row = new JObject();
                            for (int i = 0; i < reader.FieldCount; i++)
                                row[reader.GetName(i)] = reader.IsDBNull(i) ? null : JToken.FromObject(reader.GetValue(i));
                            rows.Add(row);
                        }
                        return new JObject { ["code"] = 0, ["data"] = reader.FieldCount > 0 ? (JToken)rows : reader.RecordsAffected };
                    }
                }
                catch (SQLiteException e)
                {
                    return new JObject { ["code"] = 1002, ["error"] = e.Message };
                }
            }
        }

        /// <summary>/Sys_ExcelTemplate/Home/DoLoadDataFromExcel {rows: […]} (or one row): the rows kept; data is every row kept so far.</summary>
        public JObject RestExcelImport(OpSession s, JToken body)
        {
            lock (gate)
            {
                JToken rows = body is JArray ? body : Body(body)["rows"] ?? Body(body)["data"];
                var list = rows is JArray ? ((JArray)rows).OfType<JObject>().ToList() : new List<JObject>();
                if (list.Count == 0) return new JObject { ["code"] = ParamError, ["error"] = "no rows" };
                foreach (JObject r in list) { JObject c = (JObject)r.DeepClone(); c["accountid"] = s.AccountId; restImports.Add(c); }
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["imported"] = list.Count, ["total"] = restImports.Count(r => (int)r["accountid"] == s.AccountId) } };
            }
        }

        /// <summary>Generic passthroughs (/api/, /MainGateway.ashx, /HttpRequestToServer, /RedirectServer, /callApi, /getInfo, /Api/Post):
        /// {key, value} keeps a value, {key} reads it back; data is the value.</summary>
        public JObject RestValue(OpSession s, JToken body, string codeKey, string dataKey = "data")
        {
            lock (gate)
            {
                JObject b = Body(body);
                string key = Program.Str(b, "key") ?? Program.Str(b, "name") ?? Program.Str(b, "path");
                if (string.IsNullOrEmpty(key)) return new JObject { [codeKey] = ParamError, ["error"] = "key is required" };
                string k = s.AccountId + "/" + key;
                if (b["value"] != null) restValues[k] = b["value"].DeepClone();
                JToken v;
                restValues.TryGetValue(k, out v);
                return new JObject { [codeKey] = 0, [dataKey] = v == null ? null : v.DeepClone(), ["path"] = key };
            }
        }

        /// <summary>/Files/File (multipart): the picked file kept; path is its address.</summary>
        public JObject RestPickedFile(HttpListenerRequest req, byte[] raw)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { ["errcode"] = ParamError, ["errmsg"] = "no file" };
            return new JObject { ["errcode"] = 0, ["path"] = f["url"] };
        }

        /// <summary>/Api/WxClient/GetInitConfig (JSMain.InitConfig.cs LoadInitConfig): {errorCode, data: the account's operators,
        /// groups, roles and functions, the operator's open and recent chats and the three sequence ids}.</summary>
        public JObject RestInitConfig(OpSession s)
        {
            lock (gate)
            {
                var mine = chats.Values.Where(c => c.AccountId == s.AccountId).ToList();
                return new JObject
                {
                    ["errorCode"] = 0,
                    ["data"] = new JObject
                    {
                        ["Operators"] = new JArray(Arr("operators").Where(o => InAccount(o, s.AccountId)).Select(OperatorItem)),
                        ["OperatorGroups"] = new JArray(Arr("groups").Where(g => InAccount(g, s.AccountId)).Select(g => g.DeepClone())),
                        ["Roles"] = new JArray(Arr("roles").Where(r => InAccount(r, s.AccountId)).Select(r => r.DeepClone())),
                        ["Functions"] = new JArray(),
                        ["chatset"] = new JArray(mine.Where(c => (int?)c.Item["currentoperatorid"] == s.OperatorId).Select(c => c.VisitorId)),
                        ["recentchatset"] = new JArray(mine.Select(c => c.VisitorId)),
                        ["maxcseqid"] = cseq, ["maxjseqid"] = jseq, ["maxnseqid"] = nseq,
                    }
                };
            }
        }

        /// <summary>/Api/WxClient/GetRecentList {count} (LoadRecentItems): the account's latest chats, newest first.</summary>
        public JObject RestRecentList(OpSession s, JToken body)
        {
            lock (gate)
            {
                int count = (int?)Body(body)["count"] ?? 10;
                var list = chats.Values.Where(c => c.AccountId == s.AccountId).Reverse().Take(count).Select(c => c.Item.DeepClone());
                return new JObject { ["errorCode"] = 0, ["data"] = new JArray(list) };
            }
        }

        /// <summary>/System/GetOperatorClientOptions, /Operator/GetVisitorListData (JSMain.VisitorListHelpers.cs): {errcode, data: ParamItem[]}
        /// from the operator's own values (JSMain.ApiRequests.cs's passthrough keys) and the account's settings.</summary>
        public JObject RestParams(OpSession s)
        {
            lock (gate)
            {
                string prefix = s.AccountId + "/";
                var items = restValues.Where(kv => kv.Key.StartsWith(prefix)).Select(kv => new JObject { ["paramname"] = kv.Key.Substring(prefix.Length), ["paramvalue"] = kv.Value.ToString() });
                return new JObject { ["errcode"] = 0, ["data"] = new JArray(items) };
            }
        }

        /// <summary>/Api/WxClient/GetSystemSetting (JSMain.InitConfig.cs LoadSystemSetting): {errorCode, data: the account's system settings by code}.</summary>
        public JObject RestSystemSettings(OpSession s)
        {
            lock (gate)
            {
                string prefix = s.AccountId + "/";
                var data = new JObject();
                foreach (var kv in systemSettings.Where(kv => kv.Key.StartsWith(prefix))) data[kv.Key.Substring(prefix.Length)] = kv.Value;
                return new JObject { ["errorCode"] = 0, ["data"] = data };
            }
        }

        /// <summary>/group/addmember, /group/removemember {groupid, userid}, /group/quit {groupid}: the group's members
        /// (the operator is one of each group they touch); data is {code, data: the members}.</summary>
        public JObject RestGroup(OpSession s, JToken body, string action)
        {
            lock (gate)
            {
                string gid = Program.Str(body, "groupid"), user = action == "quit" ? s.OperatorId.ToString() : Program.Str(body, "userid");
                if (string.IsNullOrEmpty(gid) || string.IsNullOrEmpty(user)) return new JObject { ["code"] = ParamError, ["error"] = "groupid and userid are required" };
                string key = s.AccountId + "/" + gid;
                List<string> members;
                if (!restGroups.TryGetValue(key, out members)) restGroups[key] = members = new List<string> { s.OperatorId.ToString() };
                if (action == "add" && !members.Contains(user)) members.Add(user);
                else if (action != "add" && !members.Remove(user)) return new JObject { ["code"] = 1018, ["error"] = "not a member" };
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["code"] = 0, ["data"] = new JArray(members) } };
            }
        }

        /// <summary>/api/save_system_parameters [ParamItem…]: the account's parameters set (by paramname).</summary>
        public JObject RestSaveParams(OpSession s, JToken body)
        {
            lock (gate)
            {
                var items = (body as JArray)?.OfType<JObject>().Where(p => !string.IsNullOrEmpty(Program.Str(p, "paramname"))).ToList();
                if (items == null || items.Count == 0) return new JObject { ["code"] = ParamError, ["error"] = "no parameters" };
                List<JObject> list;
                if (!restParams.TryGetValue(s.AccountId, out list)) restParams[s.AccountId] = list = new List<JObject>();
                foreach (JObject p in items)
                {
                    list.RemoveAll(o => (string)o["paramname"] == (string)p["paramname"]);
                    list.Add(new JObject { ["paramname"] = p["paramname"], ["paramvalue"] = p["paramvalue"], ["kind"] = p["kind"] ?? 0 });
                }
                return new JObject { ["code"] = 0, ["errorcode"] = 0, ["data"] = list.Count };
            }
        }

        /// <summary>/api/get_system_parameters(_with_cpts), /api/get_system_parameter: the account's parameters
        /// ({names:[…]} or a list of names picks some).</summary>
        public JObject RestGetParams(OpSession s, JToken body)
        {
            lock (gate)
            {
                List<JObject> list;
                restParams.TryGetValue(s.AccountId, out list);
                var names = (body as JArray ?? Body(body)["names"] as JArray)?.Select(t => t.Type == JTokenType.Object ? Program.Str(t, "paramname") : t.ToString()).ToList();
                var pick = (list ?? new List<JObject>()).Where(p => names == null || names.Count == 0 || names.Contains((string)p["paramname"]));
                return new JObject { ["errorCode"] = 0, ["code"] = 0, ["data"] = new JArray(pick.Select(p => p.DeepClone())) };
            }
        }

        /// <summary>/OpenNewForm_Verify {name|url}: the window the page asks for is recorded for the operator.</summary>
        public JObject RestOpenForm(OpSession s, JToken body)
        {
            lock (gate)
            {
                string name = Program.Str(body, "name") ?? Program.Str(body, "url");
                if (string.IsNullOrEmpty(name)) return new JObject { ["code"] = ParamError, ["error"] = "name is required" };
                restForms.Add(new JObject { ["operatorid"] = s.OperatorId, ["name"] = name });
                return new JObject { ["code"] = 0, ["data"] = restForms.Count(f => (int)f["operatorid"] == s.OperatorId) };
            }
        }

        /// <summary>/chat/api/Chat/GetUserMain (JSMain.UserMain.cs): {code, data: the operator and the account}.</summary>
        public JObject RestUserMain(OpSession s)
        {
            lock (gate)
            {
                JObject acc = (JObject)Account(s.AccountId).DeepClone();
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["operator"] = OperatorItem(s.Operator), ["account"] = acc } };
            }
        }

        /// <summary>/OtherAction/ConfigDepts (JSMain.UploadFilesDepts.cs GetDepts): {code, data: the account's departments (operator groups)}.</summary>
        public JObject RestDepts(OpSession s)
        {
            lock (gate)
                return new JObject { ["code"] = 0, ["data"] = new JArray(Arr("groups").Where(g => InAccount(g, s.AccountId)).Select(g => g.DeepClone())) };
        }
    }
}
