/*
 * Sends the page's public-chat invitation to the server's /chat/invitepublicchat endpoint and
 * gives the parsed reply to the JavaScript callback as a compact JSON string. The posted body is
 * the page's own JSON, deserialized so HttpModule can serialize it again. Exceptions are logged
 * and swallowed, and in that case the page gets no reply.
 */
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 邀请公共聊天: the page's invitation is posted to the server and its {code, ...} reply goes to
    /// the callback.
    /// </summary>
    public class InvitePublicChatEvent
    {
        public void execute(string json, IJavascriptCallback callback)
        {
            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/invitepublicchat", JsonConvert.DeserializeObject(json));
                JObject data = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;
                }
                if (callback != null && callback.CanExecute)
                {
                    // A non-OK status, or a reply that is not a JSON object, is answered with
                    // {"code":-1}. A null or unusable callback gets nothing.
                    callback.ExecuteAsync((data ?? new JObject { ["code"] = -1 }).ToString(Formatting.None));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("InvitePublicChatEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
