/*
 * Takes a chat message that the page script hands over as JSON, sends it to the chat server on a
 * background task, and reports the outcome back to the page. The JSON becomes a MessageItem, and
 * the cached session for its visitor supplies the access way. The content type picks the endpoint
 * and the typed payload to post. The message is cached only after a supported type has been
 * posted; its cached state is then set to 4 on server success or 3 otherwise. The ids and status
 * are finally passed to UpdateMessageStatus on parentForm's UI thread, and any exception is logged
 * rather than rethrown.
 */
using CefSharp.WinForms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主页JS交互对象
    /// <para>主要处理一些消息的发送和聊天界面的请求交互</para>
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 添加并发送本地消息
        /// </summary>
        /// <param name="json"></param>
        public void AddLocalMessageAndSendMessage(string json)
        {
            // Task.Run keeps the blocking HTTP post off the caller's thread, so this method
            // returns at once and the page learns the result later through UpdateMessageStatus.
            Task.Run(() =>
            {
                try
                {
                    MessageItem message = JsonConvert.DeserializeObject<MessageItem>(json);
                    if (message == null) { return; }
                    SessionItem session = SessionCacheManager.GetSessionItem(message.visitorid);

                    // Without a cached session for the visitor, nothing is sent, cached or
                    // reported back.
                    if (session == null) { return; }

                    //获取发送消息结果
                    HttpResult result = null;
                    string api = string.Empty;

                    // Only content types 0, 1, 2, 4, 6 and 8 are handled; any other value returns
                    // at default before the message is cached, so it leaves no cache entry and no
                    // status update.
                    switch (message.contenttype)
                    {
                        case 0:
                            TextMessage textMessage = JsonConvert.DeserializeObject<TextMessage>(message.content);
                            if (textMessage == null) { return; }
                            // This plain-text copy is used only for the support check; the
                            // translation call strips the HTML again from the same content.
                            string strSend = CheckData.HtmlToText(textMessage.content);

                            // The content is replaced only when the local setting CheckArgot is 1,
                            // the text passes SupportTranslate and the account has the k32
                            // permission.
                            if (Config.GetLocalSettingValue<int>("CheckArgot") == 1 && CheckData.SupportTranslate(strSend) && PermissionHelper.CheckAccountPermission(Config.AccountPermission, EnumAccountPermission.k32))
                            {
                                string translated = Translate.TextTranslate(CheckData.HtmlToText(textMessage.content), Config.FilterArgotAPI, Config.GetLocalSettingValue<string>("CheckArgotKey"));
                                // An empty or null translation keeps the original content.
                                if (!string.IsNullOrEmpty(translated)) { textMessage.content = translated; }
                            }

                            api = Config.ServerURL + "/InterfaceForChat/SendText.ashx?";
                            // The posted content is the translated text when a replacement
                            // happened above.
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, content = textMessage.content, accessway = session.accessway, taskid = message.visitorid, isnote = textMessage.isnote });
                            break;

                        case 1:
                            ImageMessage imageMessage = JsonConvert.DeserializeObject<ImageMessage>(message.content);
                            if (imageMessage == null) { return; }

                            api = Config.ServerURL + "/InterfaceForChat/SendImage.ashx?";
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, url = imageMessage.url, thumburl = imageMessage.thumburl, accessway = session.accessway, taskid = message.visitorid });
                            break;

                        case 2:
                            FileMessage fileMessage = JsonConvert.DeserializeObject<FileMessage>(message.content);
                            if (fileMessage == null) { return; }

                            api = Config.ServerURL + "/InterfaceForChat/SendFile.ashx?";
                            // Here taskid comes from the session rather than the message; the
                            // session was looked up by the message's visitorid.
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, url = fileMessage.url, name = fileMessage.name, savename = fileMessage.savename, length = fileMessage.length, accessway = session.accessway, taskid = session.visitorid });
                            break;

                        case 4:
                            VoiceMessage voiceMessage = JsonConvert.DeserializeObject<VoiceMessage>(message.content);
                            if (voiceMessage == null) { return; }

                            api = Config.ServerURL + "/InterfaceForChat/SendVoice.ashx?";
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, url = voiceMessage.url, playlength = voiceMessage.playlength, length = voiceMessage.length, accessway = session.accessway, taskid = session.visitorid });
                            break;

                        case 6:
                            ImgTxtLinkMessage imgTxtLinkMessage = JsonConvert.DeserializeObject<ImgTxtLinkMessage>(message.content);
                            if (imgTxtLinkMessage == null) { return; }

                            api = Config.ServerURL + "/InterfaceForChat/SendImgTxtLink.ashx";
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, linkurl = imgTxtLinkMessage.linkurl, imgurl = imgTxtLinkMessage.imgurl, title = imgTxtLinkMessage.title, description = imgTxtLinkMessage.description, accessway = session.accessway, taskid = message.visitorid });
                            break;

                        case 8:
                            AppCardMessage tMessage = JsonConvert.DeserializeObject<AppCardMessage>(message.content);
                            if (tMessage == null) { return; }

                            api = Config.ServerURL + "/InterfaceForChat/SendTransferTask.ashx?";
                            // This endpoint takes visitorid instead of taskid, and the card's
                            // pagepath goes out as url while its url goes out as sourceurl.
                            result = HttpModule.HttpPost_WithAuth(api, new { operatorid = Config.OperatorID.ToString(), clientmsgid = message.clientmsgid, title = tMessage.title, url = tMessage.pagepath, imgurl = tMessage.imgurl, filename = tMessage.filename, sourceurl = tMessage.url, accessway = session.accessway, visitorid = session.visitorid });
                            break;

                        default:
                            return;
                    }

                    // Caching happens after the post returns, whatever the outcome, so a failed
                    // send still leaves an entry that is then marked 3.
                    MessageCacheManager.AddMessageItem(message);

                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jSend = null;
                    if (result != null && result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Html that is not valid JSON throws here, so the catch logs it; the
                        // cached entry keeps its state, and the page gets no status.
                        jSend = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jSend != null) { code = (EnumErrorCode)Convert.ToInt32(jSend["code"]); }
                    }
                    // 4 when the server answers success, as on the other send paths; a null result, a
                    // non-OK status, a body that is not a JSON object or any other code give 3.
                    int status = code != EnumErrorCode.success ? 3 : 4;
                    MessageCacheManager.UpdateMessageItem(message.msgid, new Dictionary<string, object>() { { "state", status } });

                    // The short keys zh and oi carry the server-side msgid and the client-side
                    // clientmsgid for the page to match the message.
                    JObject data = new JObject();
                    data["zh"] = message.msgid;
                    data["oi"] = message.clientmsgid;
                    data["status"] = status;
                    // Invoke runs UpdateMessageStatus on the thread that owns parentForm and
                    // blocks this task until it finishes.
                    parentForm.Invoke(new Action(() => UpdateMessageStatus(data)));
                }
                catch (Exception ex)
                {
                    // Failures in parsing, session lookup, posting or invoking all end here, and
                    // the page receives no status for them.
                    LogHelper.Log("发送本地消息报错" + ex);
                }
            });
        }
    }
}
