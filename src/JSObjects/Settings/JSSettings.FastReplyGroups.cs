/*
 * Serves fast-reply group data to browser JavaScript through CefSharp callbacks.
 * getFastReplyGroupItems works on a JSON reply it is handed, while the query and add methods post
 * the caller's JSON to the server with authentication and parse the reply only on HTTP 200. In
 * each method, a success error code sends the reply's data node back through the callback. Any
 * other outcome runs an error message as script on the parent form, and both paths run on the UI
 * thread. An exception is logged and swallowed, so JavaScript then gets neither the callback nor
 * the message.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// No request is made here; json must already hold an error-code field and a data field.
        /// </summary>
        public void getFastReplyGroupItems(string json, IJavascriptCallback callback)
        {
            try
            {
                // 反序列化数据
                var jData = JsonConvert.DeserializeObject(json) as JObject;
                // The checked integer is cast straight to EnumErrorCode, so any value other than
                // success takes the error path.
                var code = (EnumErrorCode)CheckData.Check_Int(jData[Tip.m_Error_code]);

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Tip.data], Formatting.None));

                        return;
                    }

                    // The message is built as prefix, colon, localized text and terminator, and
                    // then executed as JavaScript rather than returned through the callback.
                    var message = Tip.fastReplyGroupItemNotFound + ":" + Res.Public.String33 + Tip.jsMessageEnd;
                    parentForm.ExecuteJavascript(message);
                });
            }
            catch (Exception x)
            {
                LogHelper.Log(Tip.fastReplyGroupItemErrorCatch + "," + x.ToString());
            }
        }

        public void queryFastReplyGroupItems(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + Tip.queryFastReplyGroupUrl;
                // The caller's JSON is deserialized and sent as the request body, and the call
                // waits for the reply.
                HttpResult res = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                var success = false;
                JObject jData = null;
                // A non-200 status, or a body that is not a JSON object, leaves jData null.
                // Success then stays false and the error message is shown.
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                }

                if (jData != null)
                {
                    var code = (EnumErrorCode)CheckData.Check_Int(jData[Tip.m_Error_code]);

                    if (code == EnumErrorCode.success)
                        success = true;
                }

                // The lambda captures success and jData, which were settled before the UI-thread
                // hop.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Tip.data], Formatting.None));

                        return;
                    }

                    var message = Tip.fastReplyGroupItemNotFound + ":" + Res.Setting.String1 + Tip.jsMessageEnd;
                    parentForm.ExecuteJavascript(message);
                });
            }
            catch (Exception x)
            {
                LogHelper.Log(Tip.queryFastReplyGroupErrorCatch + "," + x.ToString());
            }
        }

        public void addFastreplyGroupItem(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + Tip.addFastReplyGroupUrl;
                HttpResult res = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jData = null;
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                }

                var success = false;

                if (jData != null)
                {
                    var code = (EnumErrorCode)CheckData.Check_Int(jData[Tip.m_Error_code]);

                    if (code == EnumErrorCode.success)
                    {
                        success = true;

                        // On success the data node is also turned into a FastreplyGroupItem and
                        // cached before JavaScript hears back. If that conversion throws, the
                        // catch logs it and no response is sent.
                        var item = JsonConvert.DeserializeObject<FastreplyGroupItem>(jData[Tip.data].ToString());

                        FastReplyCacheManager.AddFastreplyGroupItem(item);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Tip.data], Formatting.None));

                        return;
                    }

                    var message = Tip.fastReplyGroupItemNotFound + ":" + Res.Setting.String52 + Tip.jsMessageEnd;
                    parentForm.ExecuteJavascript(message);
                });
            }
            catch (Exception x)
            {
                // Network, parsing and cache errors all end here without any reply to JavaScript.
                LogHelper.Log(Tip.addFastReplyGroupErrorCatch + "," + x.ToString());
            }
        }
    }
}
