/*
 * Sends link-with-image-and-text chat messages from the page to the server on a background thread.
 * Each item is parsed, cached locally and posted with the operator's credentials, and its cached
 * state is then set from the server's reply. The page is told each outcome through a script call
 * on the UI thread. Items are handled one by one in order, and a parse failure or exception stops
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.Internals;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region JS->前台
        /// <summary>
        /// 将图文链接消息保存到本地文件、并上传到服务器
        /// </summary>
        /// <param name="json"></param>
        /// <param name="visitorid"></param>
        /// <param name="isnote"></param>
        public void Send_LinkImageTextMessage(string json, string visitorid, int isnote)
        {
            // Work runs off the calling thread, so the method returns at once and errors never
            // reach the caller.
            Task.Run(() =>
            {
                try
                {
                    // The json must be an array of MessageItem; a null or empty list ends the task
                    // without doing anything.
                    List<MessageItem> messages = JsonConvert.DeserializeObject<List<MessageItem>>(json);
                    if (messages == null || messages.Count == 0)
                        return;

                    // The session supplies accessway for the upload; an unknown visitor ends the
                    // task silently.
                    var session = (LandaTix.Code.Models.SessionItem)SessionCacheManager.GetSessionItem(visitorid);
                    if (session == null)
                        return;

                    foreach (MessageItem item in messages)
                    {
                        // item.content holds a nested JSON string with the link fields. A null
                        // parse returns from the whole task, so later items in the list are
                        // skipped too.
                        ImgTxtLinkMessage message = JsonConvert.DeserializeObject<ImgTxtLinkMessage>(item.content);
                        if (message == null)
                            return;

                        // The item is cached before uploading, so it exists locally whatever the
                        // server answers.
                        MessageCacheManager.AddMessageItem(item);

                        string url = Config.ServerURL + "Handler/OPMessage/SendLinkImageTextMessage.ashx";
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, new
                        {
                            operatorid = Config.OperatorID.ToString(),
                            item.clientmsgid,
                            message.linkurl,
                            message.imgurl,
                            message.title,
                            message.description,
                            session.accessway,
                            item.visitorid,
                            isnote
                        });

                        JObject response = null;
                        // The code starts as error, so a non-OK status or a body that is not a
                        // JSON object counts as failure.
                        EnumErrorCode code = EnumErrorCode.error;
                        if (result.StatusCode == HttpStatusCode.OK)
                        {
                            response = JsonConvert.DeserializeObject(result.Html) as JObject;
                            if (response != null)
                                code = (EnumErrorCode)CheckData.Check_Int(response[""]);
                        }

                        // A code of 0 gives state 4; any other code gives state 3.
                        int state = code != 0 ? 3 : 4;
                        MessageCacheManager.UpdateMessageItem(item.msgid, new Dictionary<string, object>
                        {
                            { "state", state }
                        });

                        JObject data = new JObject();
                        data.Add("", item.msgid);
                        data.Add("", item.clientmsgid);
                        data.Add("state", state);

                        // The script call is marshalled onto the UI thread, because this loop runs
                        // on a background task.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                            parentForm.ExecuteJavascript("" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ""));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the remaining items and is only logged.
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }
        #endregion
    }
}
