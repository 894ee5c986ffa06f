/*
 * Posts an image-text-link message from the web UI to the server on a background task and reports
 * the result back to the page. The message JSON is parsed, its content is parsed again as the link
 * payload, and the message is cached and posted with the visitor session's access way. The
 * server's error code sets a contact type, which is saved in the message cache and passed to the
 * page's JavaScript status handler. Any exception is logged, not rethrown.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    ///对应web UI javascript 调用与被调用相关功能模块 C#，进行一些相关业务逻辑操作
    /// </summary>
    public partial class JSMain
    {
        public void SendImgTxtLinkMessage(string json, int isnote)
        {
            // Runs on the thread pool, so the JavaScript caller returns at once and never sees the
            // outcome or errors directly.
            Task.Run(() =>
            {
                try
                {
                    var msg = JsonConvert.DeserializeObject<MessageItem>(json);
                    if (msg == null)
                        return;
                    // The content field must itself hold the link as a nested JSON string.
                    ImgTxtLinkMessage link = JsonConvert.DeserializeObject<ImgTxtLinkMessage>(msg.content as string);
                    if (link != null)
                    {
                        // With no cached session for the visitor, nothing is cached, sent or
                        // reported.
                        SessionItem Mysi = SessionCacheManager.GetSessionItem(msg.visitorid);
                        if (Mysi != null)
                        {
                            MessageCacheManager.AddMessageItem(msg);

                            string url = Config.ServerURL + Config.PostMessage;
                            HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new
                            {
                                operatorid = Config.OperatorID.ToString(),
                                clientmsgid = msg.clientmsgid,
                                linkurl = link.linkurl,
                                imgurl = link.imgurl,
                                title = link.title,
                                description = link.description,
                                accessway = Mysi.accessway,
                                visitorid = msg.visitorid,
                                isnote = isnote
                            });
                            // Starts as error, so a non-OK status, an unparsable body or a
                            // non-object response all count as a failed send.
                            EnumErrorCode ss = EnumErrorCode.error;
                            if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                var json1 = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                                if (json1 != null)
                                    ss = (EnumErrorCode)CheckData.Check_Int(json1["error"]);
                            }

                            // Only a success code gives 4; every other outcome, including the
                            // defaults above, gives 3.
                            int contacttype = ss == EnumErrorCode.success ? 4 : 3;
                            MessageCacheManager.UpdateMessageItem(msg.msgid, new Dictionary<string, object>() { { "contacttype", contacttype } });

                            var data = new JObject();
                            data.Add("msgid", msg.msgid);
                            data.Add("clientmsgid", msg.clientmsgid);
                            data.Add("contacttype", contacttype);

                            // Script execution is marshalled to the UI thread because this code
                            // runs on a background task.
                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                parentForm.ExecuteJavascript("MiChatUI.MessageHandler.updatemessagerecordstatus(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, (Consts.DateTimeConverter)) + ")");
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(strings.error + ex);
                }
            });
        }
    }
}
