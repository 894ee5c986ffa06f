/*
 * Keeps the operator's quick-reply groups and replies in step between the server and
 * FastReplyCacheManager. Each SettingsManager method posts one change and, if the server rejects
 * it, throws before it touches the cache. CefTool turns a function's result or exception into the
 * page's callback payload. CSV builds on these calls: it exports the cache to a file, and it
 * imports replies by creating missing groups first and then reloading all replies through
 * UserSetting. CloudManager counts the cached replies in each group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Managers
{
    /// <summary>
    /// 快捷回复设置: the operator's quick-reply groups and replies at the server
    /// (/FastReplyGroup/*, /FastReply/*, reply {code, id, data}); each change also goes into the
    /// main window's quick-reply cache (FastReplyCacheManager).
    /// </summary>
    public class SettingsManager
    {
        public static readonly SettingsManager instance = new SettingsManager();

        /// <summary>
        /// Throws InvalidOperationException, carrying the path and the raw body, in three cases: a
        /// non-200 status, a body that is not a JSON object, or a code other than
        /// EnumErrorCode.success. Callers depend on this throw to skip their cache edits.
        /// </summary>
        private static JObject Post(string path, object body)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, body);
            JObject jData = result.StatusCode == System.Net.HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null;
            if (jData == null || CheckData.Check_Int(jData["code"]) != (int)EnumErrorCode.success)
                throw new InvalidOperationException(path + ":" + result.Html);
            return jData;
        }

        /// <summary>
        /// The server's id reply comes back as newCatgoryId. The cached group's seq is set to
        /// sortNum itself, not to anything the server returns.
        /// </summary>
        public void UpdateFastReplyGroup(int groupId, int sortNum, out int newCatgoryId)
        {
            JObject jData = Post("/FastReplyGroup/ModifyFastReplyGroupItem", new { id = groupId, updateSortId = sortNum });
            newCatgoryId = CheckData.Check_Int(jData["id"]);
            FastReplyCacheManager.UpdateFastReplyGroupItem(groupId, new Dictionary<string, object> { ["seq"] = sortNum });
        }

        /// <summary>
        /// The id is converted once and used for the request and both cache removals, so the group
        /// and all its replies leave the cache together.
        /// </summary>
        public void DeleteFastReplyGroup(string groupId)
        {
            int id = CheckData.Check_Int(groupId);
            Post("/FastReplyGroup/DeleteFastReplyGroupItem", new { id = id });
            FastReplyCacheManager.RemoveFastreplyGroupAll(a => a.id == id);
            FastReplyCacheManager.RemoveFastreplyAll(a => a.groupid == id);
        }

        /// <summary>两个分组交换位置; the groups' new order (id, seq).</summary>
        public List<object> ChangeFastReplyGroupSort(string currId, string targetId)
        {
            JObject jData = Post("/FastReplyGroup/SwapFastReplyGroupItem", new { currId = CheckData.Check_Int(currId), targetId = CheckData.Check_Int(targetId) });
            List<object> sort = new List<object>();
            // The server returns the new seq of each affected group. Each pair is written to the
            // cache and also returned as {id, seq}; for example, swapping groups 5 and 9 could
            // give [{id:5,seq:2},{id:9,seq:1}].
            foreach (JToken g in jData["data"])
            {
                FastReplyCacheManager.UpdateFastReplyGroupItem((int)g["id"], new Dictionary<string, object> { ["seq"] = (int)g["seq"] });
                sort.Add(new { id = (int)g["id"], seq = (int)g["seq"] });
            }
            return sort;
        }

        public List<FastreplyItem> LoadFastReply()
        {
            return Post("/FastReply/QueryFastReplyItems", null)["data"].ToObject<List<FastreplyItem>>();
        }

        public void DelAllFastReply(int groupid)
        {
            // Removes every reply in the group, both at the server and in the cache, but keeps the
            // group itself.
            Post("/FastReply/DeleteFastReplyItem", new { groupid = groupid });
            FastReplyCacheManager.RemoveFastreplyAll(a => a.groupid == groupid);
        }

        /// <summary>两条回复交换位置 (currId, targetId); the replies' new positions, id → seq.</summary>
        public Dictionary<string, object> ChangeFastReplySort(Dictionary<string, string> position)
        {
            JObject jData = Post("/FastReply/SwapFastReplyItem", position);
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The dictionary is posted as it is. Each returned pair updates the cache and is keyed
            // by its id as a string; for example, {id:12, seq:3} gives result["12"] = 3.
            foreach (JToken r in jData["data"])
            {
                FastReplyCacheManager.UpdateFastReplyItem((int)r["id"], new Dictionary<string, object> { ["seq"] = (int)r["seq"] });
                result[(string)r["id"]] = (int)r["seq"];
            }
            return result;
        }

        public void UpdateFastReply(long replyId, string title, string content, string thumb, int isVoice, string voicepath, int voiceLength, int shortcut)
        {
            JObject jData = Post("/FastReply/ModifyFastReplyItem", new { id = replyId, title = title, content = content, thumb = thumb, isVoice = isVoice, voicepath = voicepath, voiceLength = voiceLength, shortcut = shortcut });
            // Only title and content are refreshed in the cache. Thumb, voice and shortcut change
            // only at the server.
            FastReplyCacheManager.UpdateFastReplyItem((int)replyId, new Dictionary<string, object> { ["title"] = title, ["content"] = content });
        }

        public void DeleteFastReply(long replyId)
        {
            Post("/FastReply/DeleteFastReplyItem", new { id = replyId });
            FastReplyCacheManager.RemoveFastreplyAll(a => a.id == replyId);
        }

        /// <summary>添加回复 (catagoryid is its group); the new reply's id.</summary>
        public long AddFastReply(Dictionary<string, object> ps)
        {
            // catagoryid is copied to groupid as an int and also left in the dictionary, so both
            // keys are posted.
            if (ps.ContainsKey("catagoryid"))
                ps["groupid"] = CheckData.Check_Int(ps["catagoryid"]);
            JObject jData = Post("/FastReply/AddFastReplyItem", ps);
            // The cached item is built from the server's data, not from ps, so the cache holds
            // what the server stored. The id returned to the caller is read from the top-level id
            // field.
            FastReplyCacheManager.AddFastreplyItem(jData["data"].ToObject<FastreplyItem>());
            return CheckData.Check_Long(jData["id"]);
        }
    }

    /// <summary>
    /// 快捷回复的分类: how many replies each cached group holds.
    /// </summary>
    public static class CloudManager
    {
        public static Dictionary<int, int> GetCateSizes()
        {
            List<FastreplyItem> replies = FastReplyCacheManager.GetFastreplyList();
            // Every cached group appears, with 0 if it has no replies, and replies whose groupid
            // matches no group are not counted. Duplicate group ids would make ToDictionary throw.
            return FastReplyCacheManager.GetFastreplyGroupList().ToDictionary(g => g.id, g => replies.Count(r => r.groupid == g.id));
        }
    }

    /// <summary>
    /// 用户设置: the main window's quick replies reloaded from the server after a change in the settings window.
    /// </summary>
    public class UserSetting
    {
        public static readonly UserSetting instance = new UserSetting();

        public void FastReplyReloadSelfCatgory(Dictionary<int, int> before, Dictionary<int, int> after)
        {
            // The two dictionaries are not read. The whole reply list is synced again, and the
            // main window is told only when SynchFastreply returns true.
            if (SynchCommonData.SynchFastreply())
                AppGlobal.FastReplyCompleted(true);
        }
    }

    /// <summary>
    /// 页面回调: a function's result to the page's callback (its error as {state:0, error}), then released.
    /// </summary>
    public static class CefTool
    {
        /// <summary>
        /// Any exception from func is logged and replaced by {state:0, error} built from a resource
        /// string, so the page gets an error payload instead of the exception.
        /// </summary>
        public static void RunPromise(IJavascriptCallback callback, Func<object> func)
        {
            object result;
            try
            {
                result = func();
            }
            catch (Exception ex)
            {
                LogHelper.Log("CefTool.RunPromise:" + ex.ToString());
                result = new { state = 0, error = LandaTix.Res.Setting.String1 };
            }
            CallBack(callback, result);
        }

        public static void CallBack(IJavascriptCallback callback, object data)
        {
            // A null callback, or one that can no longer execute, is skipped silently. Otherwise
            // the data goes as a JSON string, and the callback is disposed right after, so it must
            // not be used again.
            if (callback == null || !callback.CanExecute)
                return;
            callback.ExecuteAsync(JsonConvert.SerializeObject(data));
            callback.Dispose();
        }
    }

    public static class JSONHelper
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class DebugTool
    {
        public static void LogError(string message)
        {
            LogHelper.Log(message);
        }
    }

    /// <summary>
    /// 快捷回复导入导出 (CSV): export writes the cached replies (group, title, content) to the file
    /// the operator chooses; import reads such a file, adds each reply at the server (a group named
    /// in the file that does not exist is added first) and reloads the cache. The callback gets
    /// {state:1, count, file} or {state:0, error}.
    /// </summary>
    public class CSV
    {
        private readonly FSettings form;
        private readonly IJavascriptCallback callback;
        private readonly string json;

        public CSV(FSettings form, IJavascriptCallback callback, string json)
        {
            this.form = form;
            this.callback = callback;
            this.json = json;
        }

        public void export()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV(*.csv)|*.csv", FileName = "fastreply.csv" })
            {
                if (dialog.ShowDialog(form) != DialogResult.OK)
                    return;
                List<FastreplyGroupItem> groups = FastReplyCacheManager.GetFastreplyGroupList();
                StringBuilder sb = new StringBuilder("group,title,content\r\n");
                foreach (FastreplyItem item in FastReplyCacheManager.GetFastreplyList())
                    sb.Append(Field(groups.Find(g => g.id == item.groupid)?.name) + "," + Field(item.title) + "," + Field(item.content) + "\r\n");
                File.WriteAllText(dialog.FileName, sb.ToString(), new UTF8Encoding(true));
                CefTool.CallBack(callback, new { state = 1, count = FastReplyCacheManager.GetFastreplyList().Count, file = dialog.FileName });
            }
        }

        public void import()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "CSV(*.csv)|*.csv" })
            {
                if (dialog.ShowDialog(form) != DialogResult.OK)
                    return;
                string file = dialog.FileName;
                // The file work runs on a thread-pool task so the UI thread that showed the dialog
                // is not blocked. RunPromise reports the outcome to the callback.
                System.Threading.Tasks.Task.Run(() => CefTool.RunPromise(callback, () =>
                {
                    List<string[]> rows = File.ReadAllLines(file, Encoding.UTF8).Skip(1).Where(l => l.Trim().Length > 0).Select(Split).ToList();
                    // The whole file is rejected before any upload in three cases: it has no data
                    // rows, a row has fewer than three fields, or a row has an empty content
                    // field. Empty group or title fields are allowed.
                    if (rows.Count == 0 || rows.Any(r => r.Length < 3 || r[2].Length == 0))
                        return new { state = 0, error = LandaTix.Res.Setting.String1 };
                    foreach (string[] row in rows)
                    {
                        FastreplyGroupItem group = FastReplyCacheManager.GetFastreplyGroupList(g => g.name == row[0]).FirstOrDefault();
                        // Groups are matched by exact name in the cache. An unknown name is
                        // created at the server and then cached, so later rows reuse it; for
                        // example, three rows naming a new group Sales make one group and three
                        // replies.
                        int groupid = group != null ? group.id : CheckData.Check_Int(SettingsManagerPost("/FastReplyGroup/AddFastReplyGroupItem", new { name = row[0] })["id"]);
                        if (group == null)
                            FastReplyCacheManager.AddFastreplyGroupItem(new FastreplyGroupItem { id = groupid, name = row[0] });
                        // If AddFastReply throws, the loop stops and the earlier rows stay
                        // uploaded. RunPromise then sends the error payload.
                        SettingsManager.instance.AddFastReply(new Dictionary<string, object> { ["catagoryid"] = groupid, ["title"] = row[1], ["content"] = row[2] });
                    }
                    UserSetting.instance.FastReplyReloadSelfCatgory(null, null);
                    return new { state = 1, count = rows.Count, file = file };
                }));
            }
        }

        private static JObject SettingsManagerPost(string path, object body)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, body);
            // Unlike SettingsManager's Post, this never throws on a failed reply. A reply that is
            // not a JSON object becomes an empty JObject.
            return JsonConvert.DeserializeObject(result.Html) as JObject ?? new JObject();
        }

        private static string Field(string value)
        {
            value = value ?? string.Empty;
            // A value is quoted only when it holds a comma, quote or line break, and inner quotes
            // are doubled. For example, say "hi", Bob becomes "say ""hi"", Bob".
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static string[] Split(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // Walks the line once with a quoted flag. Inside quotes a doubled quote adds one
                // quote; any other quote toggles the flag and is dropped; a comma splits only
                // outside quotes. For example, a,"b,""c""",d gives three fields: a, then b,"c",
                // then d.
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { fields.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            // The last field is added after the loop, so every line gives at least one field, and
            // a trailing comma gives an empty last field.
            fields.Add(sb.ToString());
            return fields.ToArray();
        }
    }
}
