/*
 * Edits quick-reply groups and items, and saves text or image files to disk, for the page. The
 * group and item editors read a type field that selects edit, delete or add. They post a request
 * built with WebApiR9.PostWebRequest, mirror the change in both the AppCache list and
 * FastReplyCacheManager, then push the refreshed CacheMyFastReply script from jsSetting.GetJson
 * back to the page. ModifyFastReplyItem instead forwards the page's JSON unchanged and answers
 * through a callback. The save methods either ask for a target path with a SaveFileDialog run on
 * the UI thread, or write decoded or downloaded image bytes to a path the page supplies; each
 * reports back through its callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Code.Enums;
using LandaTix.Code.FormTools;
using LandaTix.Forms;
using System.Windows.Forms;
using LandaTix.Res;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Runs entirely on the calling thread, HTTP calls included; the three type checks are
        /// separate ifs, so each EnumJS value runs at most its own branch.
        /// </summary>
        public void ModifyFastReplyGroupItem(string json)
        {
            try
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(json);
                JObject jData = null;
                int id = 0, type = 0, sortId = 0;
                string name = null;

                // Looks up the page's id among the cached groups; an id that is not cached gives 0
                // as the id sent for edit and delete.
                FastreplyGroupItem item = AppCache.MyFastReplyGroup.Find(a => a.id == (int)jObject["id"]);
                id = item != null ? item.id : 0;

                if (EnumJS.edit == (EnumJS)(int)jObject["type"])
                {
                    name = (string)jObject["name"];
                    // The (int) casts throw when a field is missing, which jumps to the catch and
                    // skips the page refresh at the end.
                    sortId = (int)jObject["sortId"];

                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("id", id);
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);
                    postWebRequest.Add("updateName", name);
                    postWebRequest.Add("updateSortId", sortId);

                    string URL;
                    URL = Config.ServerURL + "/FastReplyGroup/ModifyFastReplyGroupItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    bool success = (jData["id"] != null);

                    // Update MyFastReplyGroup
                    item.name = name;
                    item.sortId = sortId;

                    // FastReplyCacheManager takes the sort order under the key seq, while
                    // AppCache's item keeps it as sortId.
                    FastReplyCacheManager.UpdateFastReplyGroupItem(id, new Dictionary<string, object> { ["name"] = name, ["seq"] = sortId });
                }
                if (EnumJS.delete == (EnumJS)(int)jObject["type"])
                {
                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("id", id);
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);

                    string URL;
                    URL = Config.ServerURL + "/FastReplyGroup/DeleteFastReplyGroupItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    bool success;
                    // Check_Int turns the reply's code into an int before it is compared with
                    // EnumErrorCode.success.
                    success = EnumErrorCode.success == (EnumErrorCode)CheckData.Check_Int(jData["code"]);

                    // Update MyFastReplyGroup
                    AppCache.MyFastReplyGroup.Remove(item);

                    // Removes every cached group whose id matches, not just the first.
                    FastReplyCacheManager.RemoveFastreplyGroupAll(a => a.id == id);
                }
                if (EnumJS.add == (EnumJS)(int)jObject["type"])
                {
                    name = (string)jObject["name"];
                    sortId = (int)jObject["sortId"];

                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);
                    postWebRequest.Add("name", name);
                    postWebRequest.Add("sortId", sortId);

                    string URL;
                    URL = Config.ServerURL + "/FastReplyGroup/AddFastReplyGroupItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    // The new id comes from the reply; the (int) cast throws when id is absent, so
                    // the check below only ever sees replies that carry an id.
                    id = (int)jData["id"];
                    bool success = (jData["id"] != null);
                    if (success)
                    {
                        // Update MyFastReplyGroup
                        var item2 = new FastreplyGroupItem();
                        item2.id = id;
                        item2.name = name;
                        item2.sortId = sortId;
                        // The new group goes into both caches, so later edit and delete lookups by
                        // id find it.
                        AppCache.MyFastReplyGroup.Add(item2);

                        FastReplyCacheManager.AddFastreplyGroupItem(item2);
                    }
                }

                // Refreshes the page's quick-reply cache after whichever branch ran, or after none
                // if type matched no value.
                parentForm.ExecuteJavascript(item: jsSetting.GetJson(EnumCallee.CacheMyFastReply));

            }
            catch (System.Exception e)
            {
                LogHelper.Log("blueweb ModifyFastReplyGroupItem Exception:" + e.ToString());
            }
        }
        /// <summary>
        /// Queued with Task.Factory.StartNew and returns at once; a JSON null or a missing id ends
        /// the task without any answer to the page.
        /// </summary>
        public void ModifyFastReplyItem(string json, IJavascriptCallback callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    int id, groupid;

                    JObject b = JsonConvert.DeserializeObject<JObject>(json);
                    if (b == null || b["id"] == null)
                        return;

                    id = CheckData.Check_Int(b["id"]);
                    groupid = CheckData.Check_Int(b["groupid"]);

                    string URL;
                    URL = Config.ServerURL + "/FastReply/ModifyFastReplyItem";
                    // The parsed object b is posted as-is, so the server receives the page's own
                    // field names.
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, b);

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;

                                // Update MyFastReply
                                var update = new Dictionary<string, object>();
                                update["id"] = id;
                                update["groupid"] = groupid;
                                // Only id and groupid are written to the cache, so locally the
                                // item only changes its group.
                                FastReplyCacheManager.UpdateFastReplyItem(id, update, false);

                                // Runs only after a success reply and the cache update have both
                                // happened.
                                AppGlobal.FastReplyCompleted(true);
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        else
                            parentForm.ExecuteJavascript(@"layer.msg(""" + Setting.String1 + "\",{icon:3})");
                    });
                }
                catch (System.Exception e)
                {
                    LogHelper.Log("blueweb ModifyFastReplyItem Exception:" + e.ToString());
                }
            });
        }
        /// <summary>
        /// Uses the same edit/delete/add dispatch as ModifyFastReplyGroupItem, applied to
        /// quick-reply items and the MyFastReply lists; exceptions are caught and nothing is logged
        /// or shown.
        /// </summary>
        public void FastReplyItem(string json)
        {
            try
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(json);
                JObject jData = null;
                int id, type, groupid;
                string html;

                // An id that is not in MyFastReply gives 0 as the id sent for edit and delete.
                FastreplyItem item = AppCache.MyFastReply.Find(a => a.id == (int)jObject["id"]);
                id = item != null ? item.id : 0;

                if (EnumJS.edit == (EnumJS)(int)jObject["type"])
                {
                    html = (string)jObject["html"];
                    groupid = (int)jObject["groupid"];

                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("id", id);
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);
                    postWebRequest.Add("updateHtml", html);
                    postWebRequest.Add("updateGroupId", groupid);

                    string URL;
                    URL = Config.ServerURL + "/FastReply/ModifyFastReplyItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    bool success = (jData["id"] != null);

                    // Update MyFastReply
                    item.html = html;
                    item.groupid = groupid;

                    // The cache manager stores the html under the key content, while AppCache's
                    // item keeps it as html.
                    FastReplyCacheManager.UpdateFastReplyItem(id, new Dictionary<string, object> { ["content"] = html, ["groupid"] = groupid });
                }
                if (EnumJS.delete == (EnumJS)(int)jObject["type"])
                {
                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("id", id);
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);

                    string URL;
                    URL = Config.ServerURL + "/FastReply/DeleteFastReplyItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    bool success;
                    success = EnumErrorCode.success == (EnumErrorCode)CheckData.Check_Int(jData["code"]);

                    // Update MyFastReply
                    AppCache.MyFastReply.Remove(item);

                    // Removes every cached item whose id matches.
                    FastReplyCacheManager.RemoveFastreplyAll(a => a.id == id);
                }
                if (EnumJS.add == (EnumJS)(int)jObject["type"])
                {
                    html = (string)jObject["html"];
                    groupid = (int)jObject["groupid"];

                    WebApiR9.PostWebRequest postWebRequest = new WebApiR9.PostWebRequest();
                    postWebRequest.Add("userId", AppGlobal.UserInfo.userId);
                    postWebRequest.Add("html", html);
                    postWebRequest.Add("groupid", groupid);

                    string URL;
                    URL = Config.ServerURL + "/FastReply/AddFastReplyItem";
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, postWebRequest.GetPostObject());
                    jData = (JObject)JsonConvert.DeserializeObject(result.Html);

                    // As in the group add, the new id must be present in the reply or the cast
                    // throws before the caches change.
                    id = (int)jData["id"];
                    bool success = (jData["id"] != null);
                    if (success)
                    {
                        // Update MyFastReply
                        var item2 = new FastreplyItem();
                        item2.id = id;
                        item2.html = html;
                        item2.groupid = groupid;
                        AppCache.MyFastReply.Add(item2);

                        FastReplyCacheManager.AddFastreplyItem(item2);
                    }
                }

                // Refreshes the page's quick-reply cache regardless of which branch ran.
                parentForm.ExecuteJavascript(item: jsSetting.GetJson(EnumCallee.CacheMyFastReply));

            }
            catch (System.Exception e)
            {

            }
        }
        /// <summary>
        /// A SaveFileDialog must run on the UI thread, so it is shown through parentForm.Invoke and
        /// its DialogResult is returned across threads before the OK check.
        /// </summary>
        public void SaveMessageLongTextLocal(string json, IJavascriptCallback callback)
        {
            try
            {
                JObject b = JsonConvert.DeserializeObject<JObject>(json);

                int kind = CheckData.Check_Int(b["kind"]);

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = Public.String6;
                sfd.FileName = Setting.String82;

                bool result_dialog = ((DialogResult)parentForm.Invoke(new Func<DialogResult>(sfd.ShowDialog)) == DialogResult.OK);
                // Cancelling the dialog returns without calling the callback, so the page gets no
                // answer.
                if (!result_dialog)
                    return;

                string filename = sfd.FileName;
                // The callback runs through a delegate BeginInvoke on a pool thread and receives
                // success true and the chosen path; nothing is written to disk here.
                new Action(() =>
                {
                    var tuple = new { success = result_dialog, filename = filename };
                    callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(tuple));
                }).BeginInvoke(null, null);
            }
            catch (Exception e)
            {
                // Any exception, a malformed json included, is reported with layer.msg built from
                // three resource strings, queued onto the UI thread with BeginInvokeX.
                parentForm.BeginInvokeX(() => parentForm.ExecuteJavascript(item: @"layer.msg(""" + Setting.String1 + "\";\"" + Setting.String219 + "\";\"" + Setting.String220 + "\",{icon:3})"));
            }
        }
        /// <summary>
        /// Filedata is base64 text whose header PageHelper.RemoveHeader trims before decoding; the
        /// bytes go to the page-supplied filename as they are, with no image re-encoding.
        /// </summary>
        public void SaveImageExceptFormatLocal(string json, IJavascriptCallback callback)
        {
            try
            {

                bool success = false;
                JObject jData = null;
                int kind;
                //保存图片
                var b = JsonConvert.DeserializeObject<JObject>(json);

                kind = (int)b["kind"];
                // The writing task sets success, and the continuation reads it only after that
                // task has ended, so the callback sees the final value; decode or file errors are
                // swallowed and leave success false.
                Task task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var data = Convert.FromBase64String(PageHelper.RemoveHeader((string)b["filedata"]));
                        // FileMode.Create makes a new file or truncates an existing one at that
                        // path.
                        using (var sw = new System.IO.FileStream((string)b["filename"], System.IO.FileMode.Create))
                        {
                            sw.Write(data, 0, data.Length);
                            sw.Close();
                        }
                        success = true;
                    }
                    catch (Exception e)
                    {
                    }
                }).ContinueWith((t) =>
                {
                    var tuple = new { success = success };
                    // The callback gets {"success":true} or {"success":false}, never the path.
                    callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(tuple));
                });
            }
            catch (Exception e)
            {
                parentForm.BeginInvokeX(() => parentForm.ExecuteJavascript(item: @"layer.msg(""" + Setting.String1 + "\";\"" + Setting.String219 + "\";\"" + Setting.String220 + "\",{icon:3})"));
            }
        }
        /// <summary>
        /// Follows the same flow as SaveImageExceptFormatLocal, except that filedata is a URL whose
        /// image is downloaded rather than decoded.
        /// </summary>
        public void SaveImageLocal(string json, IJavascriptCallback callback)
        {
            try
            {

                bool success = false;
                JObject jData = null;
                int kind;
                //保存图片
                var b = JsonConvert.DeserializeObject<JObject>(json);

                kind = (int)b["kind"];
                Task task = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string URL = b["filedata"].ToString();

                        System.Net.HttpWebResponse response = null;
                        System.Drawing.Image file;
                        // Fetches the image synchronously inside the task with HttpWebRequest; any
                        // network or decode error leaves success false.
                        System.Net.HttpWebRequest wbRequest = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
                        response = (System.Net.HttpWebResponse)wbRequest.GetResponse();
                        file = System.Drawing.Image.FromStream(response.GetResponseStream());
                        using (var sw = new System.IO.FileStream((string)b["filename"], System.IO.FileMode.Create))
                        {
                            // Re-encodes the image as PNG, whatever format the source used.
                            file.Save(sw, System.Drawing.Imaging.ImageFormat.Png);
                            file.Dispose();
                            sw.Close();
                        }
                        success = true;


                    }
                    catch (Exception e)
                    {
                    }
                }).ContinueWith((t) =>
                {
                    var tuple = new { success = success };
                    // Runs only after the download task has ended, with the same success-only
                    // payload as the base64 save.
                    callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(tuple));
                });
            }
            catch (Exception e)
            {
                parentForm.BeginInvokeX(() => parentForm.ExecuteJavascript(item: @"layer.msg(""" + Setting.String1 + "\";\"" + Setting.String219 + "\";\"" + Setting.String220 + "\",{icon:3})"));
            }
        }
    }
}
