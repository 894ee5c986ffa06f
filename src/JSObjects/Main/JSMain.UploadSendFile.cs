/*
 * Uploads a local file to the server and then sends it as an operator file message in a chat
 * session. The file is posted as form data to the upload endpoint. On a success code, a message
 * item is built from the returned info, shown on the page and cached. Then the same metadata goes
 * to the chat send endpoint, and the outcome is written into the cache and pushed to the page as a
 * state value. If the upload fails, a tip naming the file is shown instead, and any exception is
 * only logged.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Windows.Forms;

using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// The isnote value is passed through unchanged in the send request and defaults to 0.
        /// </summary>
        public void OnSendFile(string file, SessionItem session, int isnote = 0)
        {
            try
            {
                string url = Config.ServerURL + "/upload";

                List<FormItem> formItems = new List<FormItem>();
                formItems.Add(new FormItem()
                {
                    Value = file,
                    IsFile = true
                });
                MessageItem msg = null;
                // Starting at error means a non-OK HTTP status, or a body that does not parse to a
                // JSON object, counts as a failed upload.
                EnumErrorCode code = EnumErrorCode.error;
                HttpResult httpResult = HttpModule.HttpFormPost_WithAuth(url, formItems);
                JObject resObj = null;
                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resObj = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                    if (resObj != null)
                    {
                        code = (EnumErrorCode)resObj["code"].Check_Int();
                    }
                }

                if (code == EnumErrorCode.success)
                {
                    FileMessage fileMessage = new FileMessage();
                    fileMessage.contenttype = 2;
                    // This is reached only after a success code was read, so resObj is non-null
                    // and holds the upload response here.
                    fileMessage.url = resObj["info"]["url"].Check_String();
                    fileMessage.name = resObj["info"]["name"].Check_String();
                    fileMessage.savename = resObj["info"]["savename"].Check_String();
                    fileMessage.length = resObj["info"]["length"].Check_Int();
                    fileMessage.visitorid = session.visitorid;
                    fileMessage.sender = Config.OperatorID.ToString();
                    msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, fileMessage, 1);
                    // The script runs through the form on its UI thread, because this method may
                    // be called from another thread.
                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        parentForm.ExecuteJavascript(string.Format("fnAddLocalMsg({0});", JsonConvert.SerializeObject(msg, Formatting.None, Consts.DateTimeConverter)));
                    });
                    // The message is cached before the send request so that the state update below
                    // can find it by msgid.
                    MessageCacheManager.AddMessageItem(msg);

                    // The code is reset so the send result is judged on its own, and the upload's
                    // success cannot carry over when the send reply fails or does not parse.
                    code = EnumErrorCode.error;
                    string sendUrl = Config.ServerURL + "/chat/send";
                    httpResult = HttpModule.HttpPost_WithAuth(sendUrl, new
                    {
                        operatorid = Config.OperatorID.ToString(),
                        clientmsgid = msg.clientmsgid,
                        url = fileMessage.url,
                        name = fileMessage.name,
                        savename = fileMessage.savename,
                        length = fileMessage.length,
                        accessway = session.accessway,
                        visitorid = session.visitorid,
                        isnote = isnote
                    });
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        resObj = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (resObj != null)
                        {
                            code = (EnumErrorCode)resObj["code"].Check_Int();
                        }
                    }

                    // For example, a send reply with a success code gives state 4, while an HTTP
                    // error leaves code at error and gives 3.
                    int status = code == EnumErrorCode.success ? 4 : 3;

                    MessageCacheManager.UpdateMessageItem(msg.msgid, new Dictionary<string, object> { { "state", status } });

                    JObject data = new JObject();
                    data.Add("msgid", msg.msgid);
                    data.Add("clientmsgid", msg.clientmsgid);
                    data.Add("status", status);
                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        // Both ids go to the page so it can match the message it added earlier
                        // through fnAddLocalMsg.
                        parentForm.ExecuteJavascript(string.Format("fnUpdateLocalMsg({0});", data.ToString(Formatting.None, Consts.DateTimeConverter)));
                    });
                }
                else
                {
                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        // The message is encoded so that quotes or backslashes in the file name
                        // cannot break the single-quoted script string.
                        parentForm.ExecuteJavascript(string.Format("fnShowTip('{0}');", HttpUtility.JavaScriptStringEncode(string.Format(Public.String42, Path.GetFileName(file)))));
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception after the message was cached leaves it in whatever state it was
                // built with, because the update step is skipped.
                LogHelper.Log("JSMain OnSendFile:" + ex.ToString());
            }
        }
    }
}
