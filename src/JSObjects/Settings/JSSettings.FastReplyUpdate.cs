/*
 * Handles quick-reply edits and file picking requested by the embedded browser page. Each update
 * method posts JSON to the server with authentication and counts it a success only on HTTP 200
 * with an errcode of success. On success it updates FastReplyCacheManager and calls
 * AppGlobal.FastReplyCompleted(true). The outcome is reported on the UI thread: an alert on
 * failure, or the JavaScript callback on success. Any exception is only logged, so neither the
 * alert nor the callback runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Controls;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Web.UI;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 修改快捷回复

        public void UpdateFastreplys(string json, IJavascriptCallback callback)
        {
            try
            {
                var pdata = JsonConvert.DeserializeObject<JObject>(json);
                // Missing or empty input returns without calling the callback or showing an alert.
                if (pdata == null || pdata["list"] == null) return;
                JObject jData = new JObject();
                // The list value is turned into a string and then parsed again as a JSON array, so
                // it may arrive either as a nested array or as a JSON string holding one.
                JArray items = JsonConvert.DeserializeObject<JArray>(CheckData.Check_String(pdata["list"]));
                var url = Config.ServerURL + "/Servers/UpdateFastreplys";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, items);
                bool success = false;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null && (EnumErrorCode)CheckData.Check_Int(jData["errcode"]) == EnumErrorCode.success)
                    {
                        success = true;
                        foreach (var item in items)
                        {
                            // Each array element is cast to int, so the list must hold ids, for
                            // example [3, 7]. Any cached reply with a matching id is removed; a
                            // non-numeric element throws and the change is only logged.
                            FastReplyCacheManager.RemoveFastreplyAll(a => a.id == (int)item);
                        }
                        AppGlobal.FastReplyCompleted(true);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (!success)
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "','info');");
                        return;
                    }
                    // On success the page gets back its own request JSON unchanged.
                    callback.ExecuteAsync(json);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateFastreplys:" + ex.ToString());
            }
        }

        #endregion 修改快捷回复

        #region 修改快捷回复

        public void UpdateFastreply(string json, IJavascriptCallback callback)
        {
            try
            {
                JObject jData = null;
                string url = Config.ServerURL + "/Servers/UpdateFastreply";
                bool success = false;
                // This starts as error so that a non-200 response or an unparsable body falls
                // through to the generic alert.
                EnumErrorCode errcode = EnumErrorCode.error;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        errcode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                        if (errcode == EnumErrorCode.success)
                        {
                            // 验证成功
                            success = true;
                            // The server's errmsg field carries the saved item, not a message. It
                            // is parsed as a FastreplyItem and added to the cache.
                            FastReplyCacheManager.AddFastreplyItem(JsonConvert.DeserializeObject<FastreplyItem>(jData["errmsg"].ToString()));
                            AppGlobal.FastReplyCompleted(true);
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (!success)
                    {
                        // A format_error reply gets its own message (String80); every other
                        // failure gets String52.
                        parentForm.ExecuteJavascript("alert('" + (errcode == EnumErrorCode.format_error ? Res.Setting.String80 : Res.Setting.String52) + "','info');");
                        return;
                    }
                    // The page receives the saved item exactly as the server returned it.
                    callback.ExecuteAsync(JsonConvert.SerializeObject(jData["errmsg"]));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateFastreplys:" + ex.ToString());
            }
        }

        #endregion 修改快捷回复

        public void SelectPhoto(string json, IJavascriptCallback callback)
        {
            // Both values stay 0 and are passed to the callback as they are.
            int istmp = 0;
            int thumb = 0;
            AppGlobal.Invoke(() =>
            {
                var ofd = new OpenFileDialog();
                ofd.Title = Res.Setting.string_BrowseAttFile;
                // If the dialog is cancelled, the callback is never called.
                if (ofd.ShowDialog() != DialogResult.OK) return;
                // The callback runs through an asynchronous delegate call, so the code that showed
                // the dialog does not wait for it.
                new Action(() =>
                {
                    callback.ExecuteAsync(ofd.FileName, istmp, thumb);
                }).BeginInvoke(null, null);
            });
        }
    }
}
