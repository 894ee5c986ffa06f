/*
 * Sends chat images from the embedded browser page to the server and reports the outcome back to
 * page script. UploadImageMessage parses a message, caches it, uploads the image first if it is
 * inline data, then posts the message to the send endpoint, records the resulting state in the
 * message cache and calls receiveUploadImage on the UI thread. UploadImage posts caller-supplied
 * parameters straight to the upload endpoint and runs script built from the callback and the
 * response. In both methods an exception caught here is only logged, with no state update or
 * script call.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public void UploadImageMessage(string json)
        {
            try
            {
                // The outer JSON is a message whose content field holds a second JSON document
                // describing the image, so two deserializations are needed.
                LandaTix.Code.Models.Message.MessageItem item = Newtonsoft.Json.JsonConvert.DeserializeObject<LandaTix.Code.Models.Message.MessageItem>(json);
                if (item == null)
                {
                    return;
                }

                LandaTix.Code.Models.Message.Chat.ImageMessage imageMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<LandaTix.Code.Models.Message.Chat.ImageMessage>(item.content);
                if (imageMessage == null)
                {
                    return;
                }

                // Missing message, image or session returns silently before caching, so the page
                // gets no receiveUploadImage call for that message.
                SessionItem sessionItem = (SessionItem)SessionCacheManager.GetSessionItem(item.visitorid);
                if (sessionItem == null)
                {
                    return;
                }
                // The message is cached before any network call; its state is updated later by
                // msgid once the send outcome is known.
                MessageCacheManager.AddMessageItem(item);

                LandaTix.Code.Enums.EnumErrorCode code = EnumErrorCode.success;
                Newtonsoft.Json.Linq.JObject jData = null;

                // A url containing "data:image" anywhere is treated as inline image data that must
                // be uploaded first. Any other url skips the upload and code stays success, so the
                // send step runs directly.
                if (imageMessage.url.IndexOf("data:image", 0, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    // Pre-set to error so every failure path (non-OK status, unparsable body)
                    // leaves the send step skipped.
                    code = EnumErrorCode.error;
                    var uploadUrl = Config.ServerURL + "/services/round/visitor/uploadimage.ashx";
                    var res = HttpModule.HttpPost_WithAuth(uploadUrl, new { userid = 1, sendeeType = 1, url = imageMessage.url, isnote = imageMessage.isnote });

                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(res.Html) as Newtonsoft.Json.Linq.JObject;
                        if (jData != null)
                        {
                            // The server's numeric "code" field is cast to the enum; only a
                            // success code replaces the inline data with the returned url and
                            // thumbnail url.
                            code = (EnumErrorCode)Code.Common.CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                imageMessage.url = Code.Common.CheckData.Check_String(jData["data"]["url"]);
                                imageMessage.thumburl = Code.Common.CheckData.Check_String(jData["data"]["thumburl"]);
                            }
                        }
                    }
                }

                if (code == EnumErrorCode.success)
                {
                    // Same pattern as the upload: error unless an OK response carries a success
                    // code.
                    code = EnumErrorCode.error;
                    var url = Config.ServerURL + "/services/round/visitor/sendmsg.ashx";
                    var result = HttpModule.HttpPost_WithAuth(url,
                        new
                        {
                            operatorid = Config.OperatorID.ToString(),
                            clientmsgid = item.clientmsgid,
                            content = imageMessage.url,
                            tempid = imageMessage.thumburl,
                            accessway = sessionItem.accessway,
                            visitorid = item.visitorid
                        });

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)Code.Common.CheckData.Check_Int(jData["code"]);
                        }
                    }
                }

                // State becomes 4 when both steps succeeded and 3 otherwise, for example 3 when
                // the upload returned a non-OK status.
                int state = code == EnumErrorCode.success ? 4 : 3;
                MessageCacheManager.UpdateMessageItem(item.msgid, new Dictionary<string, object>()
                {
                    { "state", state }
                });

                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
                data.Add("msgid", item.msgid);
                data.Add("tempid", item.clientmsgid);
                data.Add("state", state);

                // The script call is marshalled to the UI thread because this method can be
                // invoked from the browser's thread.
                parentForm.InvokeOnUiThreadIfRequired(new Action(() => {
                    parentForm.ExecuteJavascript("receiveUploadImage(" + Newtonsoft.Json.JsonConvert.SerializeObject(data, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }) + ");");
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("JSMain.UploadImageMsg" + ex.ToString());
            }
        }

        public void UploadImage(string param, IJavascriptCallback callback)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject jData = null;
                Code.Enums.EnumErrorCode code = Code.Enums.EnumErrorCode.success;
                var url = Config.ServerURL + "/services/round/visitor/uploadimage.ashx";
                // param must be a JSON object; invalid text makes Parse throw, so the exception is
                // logged and the callback is never run.
                var res = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.Linq.JObject.Parse(param));

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A non-object response body also throws here; a non-OK status instead reports
                    // error with null data.
                    jData = Newtonsoft.Json.Linq.JObject.Parse(res.Html);
                    code = (EnumErrorCode)Code.Common.CheckData.Check_Int(jData["code"]);
                }
                else
                {
                    code = Code.Enums.EnumErrorCode.error;
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() => {
                    parentForm.ExecuteJavascript(callback.ToString() +
                        Newtonsoft.Json.JsonConvert.SerializeObject(new
                        {
                            code = code,
                            data = jData
                        }, new Newtonsoft.Json.JsonConverter[] { Consts.DateTimeConverter }) +
                        "png"
                        );
                }));
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("JSMain.UploadImage" + ex.ToString());
            }
        }
    }
}
