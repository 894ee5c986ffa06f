/*
 * Every operation goes through Post. Post sends to /chat/<action> with the operator's auth. Only
 * when the reply has code 0 and a session object does it merge the session's scalar fields into
 * the session cache and push the cached item back to the page. The action methods ignore the
 * reply, and anything thrown is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 会话操作: accept, reject, close, transfer; each posts to /chat/..., writes the session the
    /// server answers into the cache and gives it to the page.
    /// </summary>
    public static class ChatAction
    {
        /// <summary>
        /// 主窗体
        /// </summary>
        internal static FMain MainForm
        {
            // Null when no FMain is open; Post then skips the page update.
            get { return Application.OpenForms.OfType<FMain>().FirstOrDefault(); }
        }

        /// <summary>
        /// 提交会话操作: {code, session}; 0 is success, the session then replaces the cached one.
        /// </summary>
        internal static JObject Post(string action, object data)
        {
            JObject reply = null;
            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/" + action, data);
                reply = JsonConvert.DeserializeObject<JObject>(result.Html);
                // A missing code, a non-zero code or a session that is not an object leaves the
                // cache untouched, though the reply is still returned.
                if (reply != null && reply["code"] != null && CheckData.Check_Int(reply["code"]) == 0 && reply["session"] is JObject)
                {
                    JObject session = (JObject)reply["session"];
                    string visitorid = CheckData.Check_String(session["visitorid"]);
                    // Keeps only scalar fields whose names match a SessionItem property, each
                    // converted to that property's type; nested objects, arrays and unknown names
                    // are dropped.
                    Dictionary<string, object> dicUpdate = session.Properties()
                        .Where(p => p.Value.Type != JTokenType.Object && p.Value.Type != JTokenType.Array && typeof(SessionItem).GetProperty(p.Name) != null)
                        .ToDictionary(p => p.Name, p => p.Value.ToObject(typeof(SessionItem).GetProperty(p.Name).PropertyType));
                    SessionCacheManager.UpdateSessionItem(visitorid, dicUpdate);
                    FMain form = MainForm;
                    if (form != null)
                    {
                        // Sends the whole cached item after the merge, not only the changed
                        // fields, serialized with the shared date converter.
                        form.ExecuteJavascript(MessageJsHelper.CreateUpdateSessionItem(JsonConvert.SerializeObject(SessionCacheManager.GetSessionItem(visitorid), Formatting.None, Consts.DateTimeConverter)));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("会话操作" + action + "失败:" + ex.ToString());
            }
            // Null if anything threw before the parse finished; an error thrown later still
            // returns the parsed reply.
            return reply;
        }

        public static void acceptChat(string visitorid)
        {
            Post("accept", new { visitorid = visitorid, operatorid = Config.OperatorID });
        }

        public static void rejectChat(string visitorid)
        {
            Post("reject", new { visitorid = visitorid, operatorid = Config.OperatorID });
        }

        public static void closeChat(string visitorid)
        {
            Post("close", new { visitorid = visitorid, operatorid = Config.OperatorID });
        }

        public static void transferChat(TransferIntemConfigModel model)
        {
            Post("transfer", model);
        }

        public static void turnOutChat(TransferIntemConfigModel model)
        {
            Post("turnout", model);
        }
    }
}
