/*
 * Each public method here starts a new thread that posts a JSON request with authentication to one
 * settings endpoint on the server, then reports the result in the embedded page on the UI thread.
 * The public method packs the JSON text and a callback name into a two-element object array. Its
 * private worker unpacks them, sends the parsed JSON with HttpModule.HttpPost_WithAuth and reads
 * the integer "code" field of the response. It then hands a delegate to
 * parentForm.InvokeOnUiThreadIfRequired, which runs script through ExecuteJavascript. Exceptions
 * thrown in the worker's try block are logged, not rethrown.
 */
using System;
using System.Data.SQLite;
using System.Net;
using System.Threading;
using System.Web;

using CefSharp;
using CefSharp.WinForms.Internals;

using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 评论
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SCN(string json, string callback)
        {
            // The request runs on its own thread, so SCN returns at once and the caller is never
            // blocked by the HTTP round trip.
            ParameterizedThreadStart ts = new ParameterizedThreadStart(pSCN);
            Thread t = new Thread(ts);
            t.Start(new object[] { json, callback });
        }

        /// <summary>
        /// The worker expects obj to be an object array holding the JSON text at index 0 and the
        /// callback name at index 1; any other shape throws on the cast and is logged.
        /// </summary>
        private void pSCN(object obj)
        {
            try
            {
                // JData stays null if the input JSON parses to null, the status is not OK, or the
                // body is not a JSON object.
                JObject JData = null;

                object[] objs = (object[])obj;
                string json = objs[0].ToString();
                string callback = objs[1].ToString();

                JObject jj = JsonConvert.DeserializeObject<JObject>(json);
                if (jj != null)
                {
                    string url = Config.ServerURL + "/c.chatservice.example/settings/set_cn.php";
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, jj);
                    if (hr.StatusCode == HttpStatusCode.OK)
                    {
                        JData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    }
                }

                //-------------------
                if (JData == null)
                {
                    // An empty object stands in for a missing response, so indexing "code" on the
                    // next line yields a missing token instead of throwing on a null JData.
                    JData = new JObject();
                }
                // Any code that is neither success nor batchsend_no_data falls through to the
                // generic error toast.
                EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(JData["code"]);

                //-------------------
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate {
                    // Success and batchsend_no_data show the same message text, but the first uses
                    // a success toast and the second an error toast.
                    if (code == EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("toastr.success('" + Res.Public.String47 + "');");
                    }
                    else if (code == EnumErrorCode.batchsend_no_data)
                    {
                        parentForm.ExecuteJavascript("toastr.error('" + Res.Public.String47 + "');");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("toastr.error('" + Res.Setting.String52 + "');");
                    }
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("批量发送失败：" + ex.ToString());
            }
        }



        /// <summary>
        /// 群发统计
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        /// <param name="id"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        public void BATCHsend_statistics(string json, string callback, string id, int page, int size)
        {
            // The worker reads page and size from the JSON itself; only json and callback are
            // handed to the thread.
            ParameterizedThreadStart ts = new ParameterizedThreadStart(pBATCHsend_statistics);
            Thread t = new Thread(ts);
            t.Start(new object[] { json, callback });
        }

        private void pBATCHsend_statistics(object obj)
        {
            try
            {
                // success becomes true only when the status is OK, the body parses to an object
                // and its code equals success.
                bool success = false;
                JObject jData = null;
                int page = 0, size = 0;

                object[] objs = (object[])obj;
                string json = objs[0].ToString();
                string callback = objs[1].ToString();

                JObject jj = JsonConvert.DeserializeObject<JObject>(json);
                // When the JSON parses to null, the worker returns without a toast or a callback,
                // so the page gets no reply.
                if (jj == null)
                {
                    return;
                }
                // Page and size are kept from the request so they can be written back into the
                // server's data before it goes to the page.
                page = CheckData.Check_Int(jj["page"]);
                size = CheckData.Check_Int(jj["size"]);

                string url = Config.ServerURL + "/c.chatservice.example/settings/batchsend_list_status_record.php";
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, jj);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                //-------------------
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate {
                    if (success)
                    {
                        // With a request of page 2 and size 20, the callback's argument carries
                        // "page":2 and "size":20 alongside the fields the server returned.
                        jData["data"]["page"] = page;
                        jData["data"]["size"] = size;
                        // The callback name is joined straight into the script, so it must name a
                        // function reachable from the page; it receives the data token as its
                        // single argument.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                    }
                    else
                    {
                        // One error toast covers every failure: a non-OK status, an unparsable
                        // body or a code other than success.
                        parentForm.ExecuteJavascript("toastr.error('" + Res.Setting.String1 + "');");
                    }
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("群发统计：" + ex.ToString());
            }
        }

        /// <summary>
        /// 立即定时
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        /// <param name="id"></param>
        public void BATCHsend_circular(string json, string callback, string id)
        {
            ParameterizedThreadStart ts = new ParameterizedThreadStart(pBATCHsend_circular);
            Thread t = new Thread(ts);
            t.Start(new object[] { json, callback });
        }

        private void pBATCHsend_circular(object obj)
        {
            try
            {
                bool success = false;
                JObject jData = null;

                object[] objs = (object[])obj;
                string json = objs[0].ToString();
                string callback = objs[1].ToString();

                // A null parse result ends the worker here, before any request and without calling
                // the callback.
                JObject jj = JsonConvert.DeserializeObject<JObject>(json);
                if (jj == null)
                {
                    return;
                }

                string url = Config.ServerURL + "/c.chatservice.example/settings/batchsend_circular.php";
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, jj);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                //-------------------
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate {
                    // Unlike the statistics worker, the callback always runs, with the whole
                    // response; when jData is null it is serialized as null, so the page gets
                    // callback(null).
                    parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData, Newtonsoft.Json.Formatting.None) + ")");

                    if (success == false)
                    {
                        // The error toast is shown after the callback has already run, and only
                        // when the request did not succeed.
                        parentForm.ExecuteJavascript("toastr.error('" + Res.Setting.String1 + "');");
                    }
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log("立即定时：" + ex.ToString());
            }
        }
    }
}
