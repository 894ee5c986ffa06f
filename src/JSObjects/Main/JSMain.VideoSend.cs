/*
 * Uploads a video file and sends it as an operator chat message on a background task, reporting
 * each step to the page through JavaScript calls made on the UI thread. UploadVideo posts the file
 * as a form and reads url, thumburl, playlength and length from the response's msg object. It then
 * builds a message, shows and caches it, posts those values again with session details, and
 * records the outcome as the message state. SendVideo unpacks a session from its JSON argument and
 * passes it, with isnote, to SelectVideoFile on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public void UploadVideo(string file, SessionItem session, int isnote)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = "";
                    List<FormItem> upData = new List<FormItem>();
                    // Starts as error so that a non-OK status or a body that isn't a JSON object
                    // still takes the failure branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject json = null;
                    MessageItem msg = null;

                    //网络地址
                    url = Config.ServerURL + "/Customer/UploadImg";

                    upData.Add(new FormItem { Value = file, IsFile = true });
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(url, upData);

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            code = (EnumErrorCode)json["code"].Check_Int();
                        }
                    }

                    // On failure only a tip with the bare file name is shown; nothing is cached or
                    // posted.
                    if (code != EnumErrorCode.success)
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            string text = string.Format(Public.String42, Path.GetFileName(file));
                            // Escaping keeps quotes or backslashes in the file name from ending
                            // the single-quoted script literal.
                            this.parentForm.ExecuteJavascript("MC.tips.error('" + HttpUtility.JavaScriptStringEncode(text) + "')");
                        });
                        return;
                    }

                    VideoMessage SendVideoMsgData = new VideoMessage();
                    SendVideoMsgData.contenttype = 5;
                    // If the success response lacks a msg object, this indexing throws and the
                    // catch only logs it, so the page gets no tip.
                    SendVideoMsgData.url = json["msg"]["url"].Check_String();
                    SendVideoMsgData.thumburl = json["msg"]["thumburl"].Check_String();
                    SendVideoMsgData.playlength = json["msg"]["playlength"].Check_Int();
                    SendVideoMsgData.length = json["msg"]["length"].Check_Int();
                    SendVideoMsgData.visitorid = session.visitorid;
                    SendVideoMsgData.sender = Config.OperatorID.ToString();

                    // The msgid and clientmsgid of this item identify the message in the cache
                    // update and the final page callback.
                    msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, SendVideoMsgData, 1);

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        this.parentForm.ExecuteJavascript("MC.session.sendMsgSuccess(" + JsonConvert.SerializeObject(msg, Formatting.None, Consts.DateTimeConverter) + ")");
                    });

                    // Cached before the second request, so the state update below refers to a
                    // message already added.
                    MessageCacheManager.AddMessageItem(msg);

                    // Reset so the state reflects only the second request, not the upload that
                    // already succeeded.
                    code = EnumErrorCode.error;
                    url = Config.ServerURL + "/Customer/UploadImg";

                    result = HttpModule.HttpPost_WithAuth(url, new { OperatorId = Config.OperatorID.ToString(), msg.clientmsgid, SendVideoMsgData.url, SendVideoMsgData.thumburl, SendVideoMsgData.playlength, SendVideoMsgData.length, session.accessway, session.visitorid, isnote });

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            code = (EnumErrorCode)json["code"].Check_Int();
                        }
                    }

                    // Example: a non-200 reply leaves code at error, giving state 3; a success
                    // code gives 4.
                    int status = code == EnumErrorCode.success ? 4 : 3;
                    MessageCacheManager.UpdateMessageItem(msg.msgid, new Dictionary<string, object> {
                        {"state", status }
                    });

                    JObject data = new JObject();
                    data.Add("msgid", msg.msgid);
                    data.Add("clientmsgid", msg.clientmsgid);
                    data.Add("status", status);

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        this.parentForm.ExecuteJavascript("MC.session.sendImageMsgSuccess(" + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + ")");
                    });
                }
                catch (Exception ex)
                {
                    // Any exception ends the task here with a log entry only; the page is not
                    // notified.
                    LogHelper.Log("处理图片文件错误：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// The session property must hold a JSON string, e.g. {"session":"{...}"}; a nested object
        /// makes the string cast throw, which is logged.
        /// </summary>
        public void SendVideo(string json, int isnote)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject obj = JsonConvert.DeserializeObject<JObject>(json);
                    if (obj == null)
                    {
                        // Null input, a missing session or a null session ends silently without
                        // opening anything.
                        return;
                    }

                    string sessionJson = (string)obj["session"];
                    if (sessionJson == null)
                    {
                        return;
                    }

                    SessionItem session = JsonConvert.DeserializeObject<SessionItem>(sessionJson);
                    if (session == null)
                    {
                        return;
                    }

                    // The parsed session and isnote are handed on unchanged, on the UI thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() => SelectVideoFile(session, isnote));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("发送视频消息错误：" + ex.ToString());
                }
            });
        }
    }
}
