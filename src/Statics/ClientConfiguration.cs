/*
 * Runs the page's chat requests on a background task: each posts its data to /chat/{method} with
 * auth, then acts according to the method. A history reply is cached and returned through the
 * shared Callback property, which the caller sets after ReceiveData starts. A recall removes the
 * message on success and tells the page the outcome. Any other method updates the cached message's
 * state and the page's status. Errors inside the task are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.HTMLGUI;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Statics;
using Mi.Extensions;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code
{
    /// <summary>
    /// 请求分发: the page's message requests (history, recall, resend) go to /chat/{action};
    /// the answer goes into the message cache and back to the page.
    /// </summary>
    public class ClientConfiguration
    {
        public static readonly ClientConfiguration Instance = new ClientConfiguration();

        /// <summary>
        /// 页面回调: the page's callback for the history request in progress.
        /// </summary>
        public IJavascriptCallback Callback { get; set; }

        /// <summary>
        /// 接收请求: runs in the background, so the caller returns at once.
        /// </summary>
        public void ReceiveData(string method, object param)
        {
            Task.Run(() =>
            {
                try
                {
                    // param must serialize to a JSON object; otherwise FromObject throws, and the
                    // error is only logged.
                    JObject data = JObject.FromObject(param);
                    if (method == MethodType.STSend.ToDescriptionString())
                    {
                        // 重发: the cached message goes out again with its own ids and content.
                        MessageItem item = MessageCacheManager.GetMessageItem(CheckData.Check_String(data["msgid"]));
                        // An unknown msgid stops here: nothing is sent and the page gets no
                        // update.
                        if (item == null) return;
                        data["clientmsgid"] = item.clientmsgid;
                        data["content"] = item.content;
                        data["contenttype"] = item.contenttype;
                    }
                    HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/" + method, data);
                    JObject reply = JsonConvert.DeserializeObject<JObject>(result.Html) ?? new JObject();
                    // A reply with no code counts as -1. An empty body becomes an empty JObject,
                    // but non-JSON text makes DeserializeObject throw into the catch.
                    int code = reply["code"] == null ? -1 : CheckData.Check_Int(reply["code"]);
                    FMain form = ChatAction.MainForm;

                    if (method == MethodType.MessageHistroyGet.ToDescriptionString())
                    {
                        List<MessageItem> list = new List<MessageItem>();
                        // Messages come back only when code is 0 and data is an array. Otherwise
                        // the page gets an empty list.
                        if (code == 0 && reply["data"] is JArray)
                        {
                            foreach (JToken m in (JArray)reply["data"])
                            {
                                MessageItem item = m.ToObject<MessageModel>().BuildMessageItem(1);
                                MessageCacheManager.AddMessageItem(item);
                                // The cache's entry is returned when one exists, and the parsed
                                // item is the fallback.
                                list.Add(MessageCacheManager.GetMessageItem(item.msgid) ?? item);
                            }
                        }
                        form?.SetPageLoadingStatus(false);
                        // The page's callback is set just after this request is started.
                        for (int i = 0; i < 50 && Callback == null; i++) Task.Delay(20).Wait();
                        Callback?.ExecuteAsync(JsonConvert.SerializeObject(list, Formatting.None, Consts.DateTimeConverter));
                        // Clearing Callback makes the next history request wait for its own
                        // callback instead of reusing this one.
                        Callback = null;
                        return;
                    }
                    string msgid = CheckData.Check_String(data["msgid"]);
                    MessageItem message = MessageCacheManager.GetMessageItem(msgid);
                    if (method == MethodType.STUndo.ToDescriptionString())
                    {
                        // The cache entry is removed only on success, but the page is told the
                        // outcome, including the code, either way.
                        if (code == 0)
                        {
                            MessageCacheManager.RemoveMessageItem(msgid);
                        }
                        form?.ExecuteJavascript(MessageJsHelper.CreateUndoMessage(new JObject { ["visitorid"] = data["visitorid"], ["msgid"] = msgid, ["code"] = code }.ToString(Formatting.None)));
                    }
                    else if (message != null)
                    {
                        // Code 0 sets state 4 and anything else sets state 3; for example, a reply
                        // with no code (-1) gives 3. The page receives msgid as zh and clientmsgid
                        // as oi.
                        int state = code == 0 ? 4 : 3;
                        MessageCacheManager.UpdateMessageItem(msgid, new Dictionary<string, object> { { "state", state } });
                        form?.ExecuteJavascript(MessageJsHelper.CreateUpdateMessageStatus(new JObject { ["zh"] = msgid, ["oi"] = message.clientmsgid, ["status"] = state }.ToString(Formatting.None)));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("请求" + method + "失败:" + ex.ToString());
                }
            });
        }
    }
}
