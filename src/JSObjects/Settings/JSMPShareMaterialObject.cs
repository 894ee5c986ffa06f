/*
 * Bridges the share-material dialog's page script and the app. One call takes the chosen media
 * content from script, stores it on the owning form and closes that form with an OK result. Four
 * others each run on a background task, post the script's JSON unchanged to a server endpoint, and
 * count the reply as successful only for HTTP 200 with a JSON object whose errcode is the success
 * code. They then switch to the UI thread and either pass the reply's data object to a named
 * script callback or show an alert. The owning form is the only shared state: it receives results
 * and is the route back into script.
 */
using System;
using System.Windows.Forms;
using LandaTix;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 推广-人脉推广-分享素材 脚本调用C#方法的接口类
    /// </summary>
    public class JSMPShareMaterialObject
    {
        /// <summary>
        /// Owning dialog, set once in the constructor. Every method reads results into it or runs
        /// script through it, so it must be non-null before script can call in.
        /// </summary>
        private frmMPShareMaterial parentForm = null;
        /// <summary>
        /// 分享素材 脚本调用C#接口类
        /// </summary>
        internal JSMPShareMaterialObject(frmMPShareMaterial frm)
        {
            parentForm = frm;
        }

        /// <summary>
        /// 检查素材发送
        /// </summary>
        /// <param name="json"></param>
        public void checkMediaSend(string json)
        {
            // Runs on whatever thread script calls in on. Only the close is moved to the UI
            // thread.
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                if (jData == null)
                {
                    // Unparseable or null input leaves the form open and unchanged, with nothing
                    // sent back to script.
                    return;
                }
                // The value is stored before the form closes, so code that reads MediaContent
                // after an OK result sees it set.
                parentForm.MediaContent = CheckData.Check_String(jData["mediacontent"]);
                // Setting DialogResult and closing are form operations, so they are marshalled to
                // the UI thread. Any exception before this point is only logged, and the dialog
                // stays open.
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    parentForm.DialogResult = DialogResult.OK;
                    parentForm.Close();
                }));
            }
            catch (Exception x)
            {
                LogHelper.Log("checkMediaSend异常:" + x.ToString());
            }
        }
        /// <summary>
        /// 微信获取带推广参数的素材列表
        /// </summary>
        public void wechatGetMedia(string callback, string json)
        {
            // The HTTP call blocks, so the whole request runs on a thread-pool task. The method
            // returns to script at once, and the result comes later through the callback.
            Task.Run(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    if (jData == null)
                    {
                        return;
                    }
                    // Page and size are read here only so they can be echoed back in the result.
                    // The server receives the complete original JSON, not just these two values.
                    int size = CheckData.Check_Int(jData["size"]);
                    int page = CheckData.Check_Int(jData["page"]);
                    bool success = false;
                    JObject jResult = null;
                    {
                        string url = Config.ServerURL + "/mpapi/getmedia";
                        // The script's JSON is re-parsed untyped and posted as is, so any extra
                        // fields that script sends also reach the server.
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        // Success requires all three checks in order: HTTP 200, a body that parses
                        // as a JSON object, and an errcode equal to the success code. Any other
                        // outcome leaves success false.
                        if (httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                            if (jResult != null)
                            {
                                EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jResult["errcode"]);
                                if (errcode == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                    // Both branches touch the browser through the form, so they run on the UI
                    // thread. The success flag and the parsed reply are captured from the
                    // background task.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // For example, a request {"page":2,"size":20} with callback "fn" runs
                            // fn({...,"page":2,"size":20}); in the page. This lets script know
                            // which page the returned data belongs to.
                            jResult["data"]["page"] = page;
                            jResult["data"]["size"] = size;
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jResult["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            // Every failure path, whether a network error, a non-JSON body or a
                            // bad errcode, shows the same resource message, and the callback is
                            // not invoked.
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "');");
                        }
                    });
                }
                catch (Exception x)
                {
                    LogHelper.Log("wechatGetMedia异常:" + x.ToString());
                }
            });
        }
        /// <summary>
        /// 微信获取转发链接
        /// </summary>
        public void wechatArticle(string callback, string json)
        {
            // Follows the same flow as wechatGetMedia but posts to the article endpoint. The
            // reply's data gets the request's page and size added before it is handed to the
            // callback.
            Task.Run(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    if (jData == null)
                    {
                        return;
                    }
                    int size = CheckData.Check_Int(jData["size"]);
                    int page = CheckData.Check_Int(jData["page"]);
                    bool success = false;
                    JObject jResult = null;
                    {
                        // This endpoint path is the only difference from the media and poster
                        // variants, so a change to the shared flow must be made in all three.
                        string url = Config.ServerURL + "/mpapi/getarticle";
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        if (httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                            if (jResult != null)
                            {
                                EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jResult["errcode"]);
                                if (errcode == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            jResult["data"]["page"] = page;
                            jResult["data"]["size"] = size;
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jResult["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "');");
                        }
                    });
                }
                catch (Exception x)
                {
                    LogHelper.Log("wechatArticle异常:" + x.ToString());
                }
            });
        }
        /// <summary>
        /// 微信获取素材海报
        /// </summary>
        public void wechatPoster(string callback, string json)
        {
            // Follows the same flow as wechatGetMedia but posts to the poster endpoint, again
            // echoing page and size into the returned data.
            Task.Run(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    if (jData == null)
                    {
                        return;
                    }
                    int size = CheckData.Check_Int(jData["size"]);
                    int page = CheckData.Check_Int(jData["page"]);
                    bool success = false;
                    JObject jResult = null;
                    {
                        // Page and size read above are echoed back unchanged after a successful
                        // reply.
                        string url = Config.ServerURL + "/mpapi/getposter";
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        if (httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                            if (jResult != null)
                            {
                                EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jResult["errcode"]);
                                if (errcode == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            jResult["data"]["page"] = page;
                            jResult["data"]["size"] = size;
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jResult["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "');");
                        }
                    });
                }
                catch (Exception x)
                {
                    LogHelper.Log("wechatPoster异常:" + x.ToString());
                }
            });
        }
        /// <summary>
        /// 微信获取群列表
        /// </summary>
        public void wechatGetGroups(string callback, string json)
        {
            // Follows the same request and reply handling as the other fetches, but reads no
            // fields from the input and adds nothing to the returned data.
            Task.Run(() =>
            {
                try
                {
                    // There is no null check on the parsed input here, unlike the paged variants.
                    // The JSON goes straight to the post.
                    bool success = false;
                    JObject jResult = null;
                    {
                        string url = Config.ServerURL + "/mpapi/getwechatgroups";
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                        if (httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                            if (jResult != null)
                            {
                                EnumErrorCode errcode = (EnumErrorCode)CheckData.Check_Int(jResult["errcode"]);
                                if (errcode == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The group data is passed through exactly as the server returned it,
                            // with no page or size fields added.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jResult["data"], Formatting.None) + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "');");
                        }
                    });
                }
                catch (Exception x)
                {
                    // Exceptions are logged with the method name. Script gets neither the callback
                    // nor the alert in this case.
                    LogHelper.Log("wechatGetGroups异常:" + x.ToString());
                }
            });
        }
    }
}
