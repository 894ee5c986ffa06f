/*
 * Exposes two methods that JavaScript can call from the main page. Each one does its work on a
 * background task and replies through a CefSharp callback. TranslateMessage translates a message's
 * content into the locally configured language. It saves the translation in the live message
 * cache, or in the visitor's history cache if the live entry is missing, and then echoes the
 * payload with the result added. ChatTop switches a session's pin value between 0 and the current
 * timestamp, stores the new value in the pin cache and the session cache, and returns the
 * serialized session. On any exception the error is logged and no reply is sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主界面页的Js方法对象
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 翻译消息
        /// </summary>
        public void TranslateMessage(string json, IJavascriptCallback javascriptCallback)
        {
            // The work runs on a background task, so this method returns to the page at once and
            // the answer arrives only through the callback.
            Task.Run(async () =>
            {
                try
                {
                    JObject datas = JsonConvert.DeserializeObject<JObject>(json);

                    string visitorId = CheckData.Check_String(datas["visitorId"]);
                    string content = CheckData.Check_String(datas["content"]);
                    string msgId = CheckData.Check_String(datas["msgId"]);
                    int state = 0;
                    string result = string.Empty;

                    // If visitorId, content or msgId is empty, no translation is attempted, and
                    // the reply carries translateState 0 with an empty translateText.
                    if (!string.IsNullOrEmpty(visitorId) && !string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(msgId))
                    {
                        string from = "auto";
                        string to = Config.GetLocalSettingValue<string>("TranslateLanguage");
                        result = Translate.TextTranslate(content, from, to);

                        // An empty translation result also leaves the state at 0 and changes no
                        // cache entry.
                        if (!string.IsNullOrEmpty(result))
                        {
                            state = 1;
                            var messageItem = MessageCacheManager.GetMessageItem(msgId);
                            if (messageItem != null)
                            {
                                MessageCacheManager.UpdateMessageItem(msgId, new Dictionary<string, object> { { "translate", result } });
                            }
                            else
                            {
                                // Used when msgId is not in the live message cache, so the history
                                // lookup goes by the visitor. The 30 is passed through as given.
                                MessageCacheManager.UpdateHistoryMessageItem(visitorId, msgId, new Dictionary<string, object> { { "translate", result } }, 30);
                            }
                        }
                    }

                    // JObject.Add throws if the key already exists, so a payload that already
                    // contains translateText or translateState is caught, logged and gets no
                    // reply.
                    datas.Add("translateText", result);
                    datas.Add("translateState", state);

                    await javascriptCallback.ExecuteAsync(JsonConvert.SerializeObject(datas, Formatting.None));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("翻译消息失败:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 置顶会话
        /// </summary>
        public void ChatTop(string visitorid, IJavascriptCallback callback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // An empty id or an unknown session returns silently, so the page's callback
                    // is never invoked.
                    if (string.IsNullOrEmpty(visitorid))
                    {
                        return;
                    }

                    var sessionItem = SessionCacheManager.GetSessionItem(visitorid);
                    if (sessionItem == null)
                    {
                        return;
                    }

                    // istop is both the flag and the value: 0 means not pinned, and any other
                    // value is the time the session was pinned.
                    if (sessionItem.istop != 0)
                    {
                        sessionItem.istop = 0;
                        ChatTopCacheManager.CancelChatTop(sessionItem.visitorid);
                    }
                    else
                    {
                        sessionItem.istop = CheckData.GetTimeStamp(DateTime.Now);
                        ChatTopCacheManager.SetChatTop(sessionItem.visitorid, sessionItem.istop, Config.OperatorID);
                    }


                    // Only istop is written back to the session cache, and the same value was
                    // already stored in the pin cache above.
                    SessionCacheManager.UpdateSessionItem(visitorid, new Dictionary<string, object>
                    {
                        {"istop", sessionItem.istop}
                    });

                    await callback.ExecuteAsync(JsonConvert.SerializeObject(sessionItem, Formatting.None));
                }
                catch (Exception ex)
                {
                    // Failures are only logged here, and the callback is not run.
                    LogHelper.Log("访客管理面板转接至同事失败:" + ex.ToString());
                }
            });
        }
    }
}
