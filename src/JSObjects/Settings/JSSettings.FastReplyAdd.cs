/*
 * Two handlers called from the page work with quick replies. Each posts JSON from the page to a
 * server endpoint with authorization and parses the reply. A call counts as successful only when
 * the HTTP status is OK and the error code in the body equals success. FastReplyAdd also writes
 * the new entry into the local fast-reply cache and signals completion. Both then move to the UI
 * thread of parentForm, where they either show an alert or pass the reply's data field to the page
 * callback.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void FastReplyAdd(string json, IJavascriptCallback callback)
        {
            try
            {
                JObject jRequest = JsonConvert.DeserializeObject<JObject>(json);
                // A missing body or group id ends the call silently, so neither the alert nor the
                // callback runs and the page gets no answer.
                if (jRequest == null || jRequest["fastreplygroupid"] == null)
                {
                    return;
                }

                // The group id and text are read here only for the cache update, while the whole
                // request object, these fields included, is what gets posted.
                int parentId = CheckData.Check_Int(jRequest["fastreplygroupid"]);
                string fastReplyStr = CheckData.Check_String(jRequest["fastreplystr"]);
                string url = Config.ServerURL + ServerInterface.URL_FASTREPLYADD;
                HttpResult @string = HttpModule.HttpPost_WithAuth(url, jRequest);
                bool success = false;
                JObject jData = null;
                if (@string.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(@string.Html) as JObject;
                    if (jData != null)
                    {
                        // A 200 response alone is not enough, because the error code in the body
                        // must also be success.
                        EnumErrorCode enumErrorCode = (EnumErrorCode)CheckData.Check_Int(jData[KeyWords.REQUESTKEY_ERRORCODE]);
                        if (enumErrorCode == EnumErrorCode.success)
                        {
                            success = true;
                            Dictionary<string, object> dictionary = new Dictionary<string, object>();
                            dictionary["fastreplygroupid"] = parentId;
                            dictionary["fastreplystr"] = fastReplyStr;
                            // The cached entry is keyed by the group id and holds the id and text
                            // as the page sent them, not values from the server reply.
                            FastReplyCacheManager.UpdateFastReplyGroupItem(parentId, dictionary, false);
                            AppGlobal.FastReplyCompleted(true);
                        }
                    }
                }

                // The lambda captures success and jData, and jData is non-null whenever success is
                // true, so indexing it below happens only for a parsed reply.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (!success)
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String1 + "');");
                    }
                    else
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[KeyWords.REQUESTKEY_DATA], Newtonsoft.Json.Formatting.None));
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions caught here are logged and no answer is sent back to the page.
                LogHelper.Log("JSSettings.FastReplyAdd " + ex.ToString());
            }
        }

        public void FastReplySyncToMobile(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + ServerInterface.URL_FASTRPLYSYNCMOBILE;
                // Unlike FastReplyAdd, the input is not checked and is posted as deserialized, and
                // no local cache is updated.
                HttpResult @string = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (@string.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(@string.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode enumErrorCode = (EnumErrorCode)CheckData.Check_Int(jData[KeyWords.REQUESTKEY_ERRORCODE]);
                        if (enumErrorCode == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (!success)
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String1 + "');");
                    }
                    else
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[KeyWords.REQUESTKEY_DATA], Newtonsoft.Json.Formatting.None));
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings.FastReplySyncToMobile " + ex.ToString());
            }
        }
    }
}
