/*
 * Connects a web page hosted in a CefSharp WinForms dialog to the server. The page calls these
 * public methods with JSON strings. Three of them forward that JSON in an authenticated POST and
 * pass the reply's "data" to a named JavaScript callback. checkMediaSend stores the chosen item on
 * the owning form and closes it with OK. HTTP work runs on the calling thread, while script
 * execution and form changes go through the form's UI-thread helper.
 */
using System;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 媒体选取
    /// </summary>
    public class JsWeappShareMaterialObject
    {
        /// <summary>
        /// Owning dialog, used by every method to store results, run scripts and close, so it must
        /// not be null.
        /// </summary>
        private frmWeAppShareMaterial parentForm;
        internal JsWeappShareMaterialObject(frmWeAppShareMaterial frm)
        {
            this.parentForm = frm;
        }
        /// <summary>
        /// 选择媒体按确定
        /// </summary>
        /// <param name="json"></param>
        public void checkMediaSend(string json)
        {
            try
            {
                // A JSON text of null yields a null object, and the method then returns without
                // closing the dialog.
                JObject jdata = JsonConvert.DeserializeObject<JObject>(json);
                if (jdata == null)
                {
                    return;
                }
                // Stored before closing so the code that opened the dialog can read the content
                // once it returns OK.
                parentForm.MediaContent = CheckData.Check_String(jdata["data"]);
                // Setting DialogResult and closing are form operations, so they are marshalled to
                // the UI thread.
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    parentForm.DialogResult = System.Windows.Forms.DialogResult.OK;
                    parentForm.Close();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("weappArticle." + ex.ToString());
            }
        }
        /// <summary>
        /// 获取媒体数据
        /// </summary>
        /// <param name="json"></param>
        public void weappGetMedia(string callback, string json)
        {
            try
            {
                JObject param = JsonConvert.DeserializeObject<JObject>(json);
                if (param == null)
                {
                    return;
                }
                // Page and size are read only to be echoed back to the page. The server receives
                // the original JSON.
                int page = CheckData.Check_Int(param["page"]);
                int size = CheckData.Check_Int(param["size"]);
                string url = Config.ServerURL + "/TelsaRenPhoto/weappGetMedia";
                // The raw string is parsed again for the request body, so extra fields reach the
                // server as sent.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jdata = null;
                // Success needs all three checks: HTTP 200, a body that parses to a JSON object,
                // and a status equal to the success code. Any other outcome takes the fallback
                // branch.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jdata = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jdata != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jdata["status"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                // The captured success flag and reply are read inside the lambda, so the callback
                // reflects this request's outcome.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Written into the reply's data object. For a request {"page":2,"size":20}
                        // the callback sees page 2 and size 20 next to the server's fields.
                        jdata["data"]["page"] = page;
                        jdata["data"]["size"] = size;
                        // The callback name is joined into script text. With callback "onMedia"
                        // and data {"list":[],"page":1,"size":10}, the page runs
                        // onMedia({"list":[],"page":1,"size":10});
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jdata["data"], Formatting.None) + ")" + ";");
                    }
                    else
                    {
                        // Every failure case gives the callback Setting.String1, serialized as a
                        // JSON string literal rather than an object.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(Setting.String1) + ")" + ";");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("weappGetMedia." + ex.ToString());
            }
        }
        /// <summary>
        /// 获取文章数据
        /// </summary>
        /// <param name="json"></param>
        public void weappArticle(string callback, string json)
        {
            try
            {
                JObject param = JsonConvert.DeserializeObject<JObject>(json);
                if (param == null)
                {
                    return;
                }
                // Same flow as weappGetMedia, aimed at the article endpoint.
                int page = CheckData.Check_Int(param["page"]);
                int size = CheckData.Check_Int(param["size"]);
                string url = Config.ServerURL + "/TelsaRenPhoto/weappArticle";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jdata = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jdata = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jdata != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jdata["status"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        jdata["data"]["page"] = page;
                        jdata["data"]["size"] = size;
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jdata["data"], Formatting.None) + ")" + ";");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(Setting.String1) + ")" + ";");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("weappGetMedia." + ex.ToString());
            }
        }
        /// <summary>
        /// 获取群组数据
        /// </summary>
        /// <param name="json"></param>
        public void weappGetGroups(string callback, string json)
        {
            try
            {
                // Unlike the two paging methods, this does not parse the request up front or add
                // page and size fields. The reply's data goes to the callback unchanged.
                string url = Config.ServerURL + "/TelsaRenPhoto/weappGetGroups";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jdata = null;
                bool success = false;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jdata = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jdata != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jdata["status"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // The reply's data is serialized on one line with no indentation so it can
                        // be placed straight into the script call.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jdata["data"], Formatting.None) + ")" + ";");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(Setting.String1) + ")" + ";");
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions raised before the UI step are logged here, and the page then receives
                // no callback.
                LogHelper.Log("weappGetGroups." + ex.ToString());
            }
        }
    }
}
