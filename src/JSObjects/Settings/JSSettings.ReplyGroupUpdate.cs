/*
 * Two methods called from the page rename and delete fast-reply groups on the server, then apply
 * the same change to the local fast-reply cache. Each parses the page's JSON, posts that whole
 * object with auth to a server endpoint, and counts it a success only when the HTTP status is OK
 * and the response's code field equals success. The result goes back on the UI thread: on success
 * the page's original JSON is passed to the callback, otherwise an error script runs. Exceptions
 * are logged and swallowed, so neither the callback nor the error script runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Publics;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改快捷回复分组
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void UpdateFastReplyGroup(string json, IJavascriptCallback callback)
        {
            try
            {
                bool success = false;

                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                // Input that is null or has no id falls through silently: no request, no callback,
                // no error shown.
                if (jo != null && jo[HString.id] != null)
                {
                    int id = CheckData.Check_Int(jo[HString.id]);
                    string groupName = CheckData.Check_String(jo[HString.name]);

                    string url = Config.ServerURL + Config.Url_UpdateFastReplyGroup;
                    // The whole incoming object is posted, not only the id and name read above.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, jo);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject json2 = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json2 != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json2[HString.code]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;

                                // The cache is updated only after the server confirms, so a failed
                                // request leaves the cached group unchanged.
                                Dictionary<string, object> values = new Dictionary<string, object>();
                                values[HString.id] = id;
                                values[HString.name] = groupName;
                                FastReplyCacheManager.UpdateFastReplyGroupItem(id, values, false);
                            }
                        }
                    }

                    // The error script is built off the UI thread; the setting's text goes
                    // straight into a JavaScript string literal.
                    string js = "Mi.Error.ShowError(\"" + Setting.String52 + "\");";
                    // The callback and the script run inside this delegate, which reads success as
                    // set by the request steps above.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The page gets back exactly the JSON it sent, not the server's
                            // response.
                            callback.ExecuteAsync(json);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(js);
                        }
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                // The method name in the log prefix tells which handler failed.
                LogHelper.Log("【UpdateFastReplyGroup】\r\n" + ex.ToString());
            }
        }

        /// <summary>
        /// 删除快捷回复分组
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void DeleteFastReplyGroup(string json, IJavascriptCallback callback)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                // As in the update method, missing input returns without telling the page.
                if (jo == null || jo[HString.id] == null)
                {
                    return;
                }

                int id = CheckData.Check_Int(jo[HString.id]);

                bool success = false;
                string url = Config.ServerURL + Config.Url_DelFastReplyGroup;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, jo);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    JObject json2 = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (json2 != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json2[HString.code]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                            // The group is removed, then every cached reply whose groupid matches
                            // it, so no cached reply is left pointing at a deleted group.
                            FastReplyCacheManager.RemoveFastreplyGroupAll(a => a.id == id);
                            FastReplyCacheManager.RemoveFastreplyAll(a => a.groupid == id);
                        }
                    }
                }

                string js = "Mi.Error.ShowError(\"" + Setting.String52 + "\");";
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        callback.ExecuteAsync(json);
                    }
                    else
                    {
                        // Every failure other than an exception, including a non-OK status or a
                        // non-success code, shows the same error message.
                        parentForm.ExecuteJavascript(js);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("【DeleteFastReplyGroup】\r\n" + ex.ToString());
            }
        }
    }
}
