// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: exports and files (ExphisDispose, JSMain.LoginOutDownload/JSMain.DownloadVideo/JSMain.ExportChatList). An export
// is written at once from the stored chats and messages as tab-separated text and kept by its file
// name for the download routes; a visitor's uploaded file (a video) is kept the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        const int DataError = 1017;
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly List<JObject> exports = new List<JObject>();
        int exportSeq;

        string Keep(int acc, string name, string text)
        {
            files[acc + "/" + name] = Encoding.UTF8.GetBytes(text);
            return name;
        }

        /// <summary>GET /history|chat|video/download?account_id&amp;sid&amp;filename: the kept file's bytes, null when there is none.</summary>
        public JToken Download(OpSession s, string name)
        {
            lock (gate)
            {
                byte[] b;
                return files.TryGetValue(s.AccountId + "/" + name, out b) ? new JValue(b) : null;
            }
        }

        static DateTime? Time(JToken body, string name)
        {
            DateTime t;
            return DateTime.TryParse(Program.Str(body, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? t : (DateTime?)null;
        }

        /// <summary>POST /history/export {visitorid?, sessionid?, starttime?, endtime?} → {code, data: the export record}: the matching messages, a line each.</summary>
        public JObject ExportHistory(OpSession s, JToken body)
        {
            lock (gate)
            {
                string vid = Program.Str(body, "visitorid"), sessionid = Program.Str(body, "sessionid");
                DateTime? from = Time(body, "starttime"), to = Time(body, "endtime");
                var list = chatQ.Where(m => m.AccountId == s.AccountId && (vid == null || m.VisitorId == vid)
                        && ((int)m.Model["msgtype"] == VisitorMsg || (int)m.Model["msgtype"] == OperatorMsg))
                    .Select(m => new { m, c = JObject.Parse((string)m.Model["content"]), t = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)m.Model["timestamp"]).ToLocalTime() })
                    .Where(x => (sessionid == null || (string)x.c["sessionid"] == sessionid) && (from == null || x.t >= from) && (to == null || x.t <= to))
                    .GroupBy(x => (string)x.m.Model["msgid"]).Select(g => g.First()).ToList();
                if (list.Count == 0) return new JObject { ["code"] = DataError, ["error"] = "data_error" };
                int id = ++exportSeq;
                string name = "history_" + id + ".txt";
                Keep(s.AccountId, name, string.Concat(list.Select(x => Now(x.t) + "\t" + x.c["visitorid"] + "\t" + x.c["sessionid"] + "\t" + x.c["nickname"] + "\t" + x.c["content"] + "\r\n")));
                var record = new JObject
                {
                    ["id"] = id, ["operatorid"] = s.OperatorId, ["visitorid"] = vid ?? "", ["sessionid"] = sessionid ?? "",
                    ["starttime"] = Program.Str(body, "starttime") ?? "", ["endtime"] = Program.Str(body, "endtime") ?? "",
                    ["createtime"] = Now(DateTime.Now), ["count"] = list.Count, ["status"] = 1, ["filename"] = name
                };
                exports.Add(record);
                return new JObject { ["code"] = 0, ["data"] = record.DeepClone() };
            }
        }

        JObject ExportRecord(OpSession s, JToken body)
        {
            return exports.FirstOrDefault(e => (int)e["operatorid"] == s.OperatorId && e["id"].ToString() == Program.Str(body, "id"));
        }

        /// <summary>POST /history/exportstatus {id} → {code, data: the record}.</summary>
        public JObject ExportStatus(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject e = ExportRecord(s, body);
                return e == null ? new JObject { ["code"] = DataError, ["error"] = "data_error" } : new JObject { ["code"] = 0, ["data"] = e.DeepClone() };
            }
        }

        /// <summary>POST /history/exportlist → {code, data: the operator's export records, newest first}.</summary>
        public JObject ExportList(OpSession s)
        {
            lock (gate)
                return new JObject { ["code"] = 0, ["data"] = new JArray(exports.Where(e => (int)e["operatorid"] == s.OperatorId).Reverse().Select(e => e.DeepClone())) };
        }

        /// <summary>POST /history/exportdelete {id} → {code, data: {id}}: the record and its file are gone.</summary>
        public JObject ExportDelete(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject e = ExportRecord(s, body);
                if (e == null) return new JObject { ["code"] = DataError, ["error"] = "data_error" };
                exports.Remove(e);
                files.Remove(s.AccountId + "/" + (string)e["filename"]);
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["id"] = e["id"] } };
            }
        }

        /// <summary>POST /chat/export → {code, data: {filename}}: the account's chat list, a line a chat.</summary>
        public JObject ExportChatList(OpSession s)
        {
            lock (gate)
            {
                var list = chats.Values.Where(c => c.AccountId == s.AccountId).ToList();
                string name = "chatlist_" + (++exportSeq) + ".txt";
                Keep(s.AccountId, name, string.Concat(list.Select(c => c.Item["chatstarttime"] + "\t" + c.VisitorId + "\t" + c.SessionId + "\t" + c.Item["nickname"] + "\t" + c.Item["lastmsg"] + "\r\n")));
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["filename"] = name, ["count"] = list.Count } };
            }
        }

        /// <summary>POST /video/check {video} → {value, data: {filename}} (JSMain.DownloadVideo.cs reads value): the video is kept here.</summary>
        public JObject VideoCheck(OpSession s, JToken body)
        {
            lock (gate)
            {
                string name = Program.Str(body, "video");
                return name != null && files.ContainsKey(s.AccountId + "/" + name)
                    ? new JObject { ["value"] = 0, ["data"] = new JObject { ["filename"] = name } }
                    : new JObject { ["value"] = DataError, ["data"] = null };
            }
        }

        /// <summary>POST /visitor/upload {name, content (base64)[, accountid]} — a file the web chat widget uploads (a video), kept by its name.</summary>
        public JObject VisitorUpload(JToken body)
        {
            lock (gate)
            {
                int acc = (int?)(body as JObject)?["accountid"] ?? 0;
                if (acc == 0) acc = (int?)data["defaultaccountid"] ?? 0;
                string name = Program.Str(body, "name");
                if (string.IsNullOrEmpty(name) || Program.Str(body, "content") == null)
                    return new JObject { ["ok"] = false, ["error"] = "name and content are required" };
                files[acc + "/" + name] = Convert.FromBase64String(Program.Str(body, "content"));
                return new JObject { ["ok"] = true, ["filename"] = name };
            }
        }
    }
}
