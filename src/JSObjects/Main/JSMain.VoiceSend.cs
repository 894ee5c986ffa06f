/*
 * Records a voice clip for a chat session and sends it. SendVoiceMsg resolves the session, shows
 * the recorder dialog on the UI thread and checks the resulting .amr file against a size limit.
 * sendSingleVoice then works on a background thread: it uploads the file, shows the message
 * locally, caches it and asks the server to deliver it. Each touch of the form or its page goes
 * back through InvokeOnUiThreadIfRequired, and the page learns the final state through a stopVoice
 * call keyed by the file path.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Forms;
using LandaTix.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using AppContext = LandaTix.Code.HTMLGUI.ChatAction;
using System.Net;
using System.Threading;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 录音
        /// </summary>
        /// <returns></returns>
        public object SendVoiceMsg(object data, int isnote = 0)
        {
            // Any exception is logged and the method still returns true. That includes a data
            // argument that is not a JObject, which leaves parmobj null so indexing it throws.
            try
            {
                JObject parmobj = data as JObject;
                string sessionId = (string)CheckData.Check_String(parmobj["sessionId"]);
                // An empty or missing sessionId is the only case that returns false.
                if (string.IsNullOrEmpty(sessionId))
                    return false;
                SessionItem session = SessionCacheManager.GetSessionItem(sessionId);
                // The recorder is a modal dialog, so it and the file checks run on the UI thread.
                parentForm.InvokeOnUiThreadIfRequired(delegate
                {
                    // A fresh GUID name in the voice cache directory keeps each recording from
                    // overwriting an earlier one.
                    string file = Path.Combine(Config.CacheVoiceDir, StringHelper.GetGuidLongString() + ".amr");
                    FRecorder dlg = new FRecorder();
                    dlg.OutPutFile = file;
                    int playlength = 0;
                    // Cancelling, or closing with OK without producing the file, ends quietly with
                    // nothing sent.
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK || File.Exists(file) == false)
                    {
                        return;
                    }
                    // The length reported by the recorder is passed on; sendSingleVoice measures
                    // the file itself only when this is 0.
                    playlength = dlg.AudioLength;
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
                    // Files larger than Config.Voice_Size_Max bytes are not uploaded; the page
                    // shows a tip instead.
                    if (fileInfo.Length > Config.Voice_Size_Max)
                    {
                        parentForm.ExecuteJavascript("showTip('" + Res.Public.String43 + "');");
                        return;
                    }
                    sendSingleVoice(session, file, playlength, isnote);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("voice" + ex.ToString());
            }
            // Reaching here does not mean a message was sent; the caller also gets true after a
            // cancel or a rejected file.
            return true;
        }

        /// <summary>
        /// Returns true at once. Upload and send run on a new thread, so results reach the page
        /// only through showTip or stopVoice.
        /// </summary>
        public bool sendSingleVoice(SessionItem session, string file, int playlength, int isnote)
        {
            new System.Threading.Thread(delegate()
            {
                try
                {
                    MessageItem msg;
                    JObject DataObj;
                    VAEncoder vAEncoder = new VAEncoder();
                    VAFile vAFile = new VAFile(file);
                    vAEncoder.GetMediaInfo(vAFile);
                    // Example: a file whose decoded duration is 2.3 seconds gives playlength 3 via
                    // Math.Ceiling.
                    if (playlength == 0)
                        playlength = (int)Math.Ceiling(vAFile.Duration.TotalSeconds);
                    string url = Config.ServerURL + "/upload/upvoice?playlength=" + playlength.ToString();
                    List<FormItem> formArr = new List<FormItem>();
                    formArr.Add(new FormItem() { Value = file, IsFile = true });
                    msg = null;
                    EnumErrorCode errorCode = EnumErrorCode.error;
                    //上传
                    HttpResult uploadHttpResult = HttpModule.HttpFormPost_WithAuth(url, formArr);
                    JObject jo = null;
                    // errorCode starts as error, so any of these takes the failure branch: a
                    // non-OK status, a body that is not a JSON object, or any code other than
                    // success.
                    if (uploadHttpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jo = JsonConvert.DeserializeObject(uploadHttpResult.Html) as JObject;
                        if (jo != null)
                            errorCode = (EnumErrorCode)CheckData.Check_Int(jo["code"]);
                    }
                    if (errorCode != EnumErrorCode.success)
                    {
                        parentForm.InvokeOnUiThreadIfRequired(delegate
                        {
                            parentForm.ExecuteJavascript("showTip('" + string.Concat(Res.Public.String43, Path.GetFileName(file)) + "');");
                        });
                        return;
                    }
                    // The message is built from the server's url, playlength and length, not from
                    // the local values.
                    VoiceMessage chat = new VoiceMessage();
                    chat.contenttype = 4;
                    chat.url = (string)CheckData.Check_String(jo["data"]["url"]);
                    chat.playlength = CheckData.Check_Int(jo["data"]["playlength"]);
                    chat.length = CheckData.Check_Int(jo["data"]["length"]);
                    chat.visitorid = session.visitorid;
                    chat.sender = Config.OperatorID.ToString();
                    msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, chat, 1);
                    // sendMyVoice shows the message in the chat view before the delivery request,
                    // and the message is cached before its delivery state is known.
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        AppContext.MainForm.sendMyVoice(session, JsonConvert.SerializeObject(msg));
                    });
                    MessageCacheManager.AddMessageItem(msg);
                    //走系统接口发送
                    errorCode = EnumErrorCode.error;
                    url = Config.ServerURL + "/msg/sendvoice";
                    HttpResult sendHttpResult = HttpModule.HttpPost_WithAuth(url, new
                    {
                        OperatorID = Config.OperatorID.ToString(),
                        sessionid = msg.sessionid,
                        msg = chat.url,
                        size = chat.playlength,
                        length = chat.length,
                        operatorid = session.currentoperatorid,
                        visitorid = session.visitorid,
                        isnote = isnote
                    });
                    if (sendHttpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jo = JsonConvert.DeserializeObject(sendHttpResult.Html) as JObject;
                        if (jo != null)
                            errorCode = (EnumErrorCode)CheckData.Check_Int(jo["code"]);
                    }
                    // State 4 is used when the send response's code is the enum's zero value,
                    // otherwise 3. The state is written to the cache and passed to the page.
                    int Status = errorCode == 0 ? 4 : 3;
                    //更新数据库
                    MessageCacheManager.UpdateMessageItem(msg.msgid, new Dictionary<string, object>() { { "state", Status } });
                    DataObj = new JObject();
                    DataObj["msgid"] = msg.msgid;
                    DataObj["fileurl"] = chat.url;
                    DataObj["Status"] = Status;
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        // The file path identifies the recording on the page; DataObj carries the
                        // msgid, the server url and the state.
                        parentForm.ExecuteJavascript(FormateJSStringHelper.Instance.ExecuteJavaScript("stopVoice", file, JsonConvert.SerializeObject(DataObj)));
                    });
                }
                catch (Exception ex)
                {
                    // Failures on the worker thread are only logged; if the exception is thrown
                    // before the stopVoice call, the page never receives it.
                    LogHelper.Log("voice" + ex.ToString());
                }
            }).Start();
            return true;
        }
    }
}
