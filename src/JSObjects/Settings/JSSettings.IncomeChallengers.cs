/*
 * Two script-callable methods each run a request on a new background thread, post the caller's
 * JSON with authentication to a server endpoint, then switch to the UI thread to pass the
 * response's data object to a named JavaScript callback or show an alert. A response counts as
 * success only when the HTTP status is OK, the body parses to a JSON object and its status field
 * equals the success code. Exceptions are logged and the page gets no reply. The first method also
 * echoes page and size from the request into the returned data.
 */
using System;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取积分流动轨迹
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetMonetaryIncome(string json, string callback)
        {
            // Runs the HTTP call off the caller's thread; the method returns at once and the
            // result arrives later through the callback.
            new System.Threading.Thread((System.Threading.ThreadStart)delegate
            {
                try
                {
                    var request = JsonConvert.DeserializeObject<JObject>(json);
                    // A JSON literal null yields no object, so the thread ends with neither a
                    // callback nor an alert.
                    if (request == null)
                    {
                        return;
                    }

                    // Page and size are read here so they can be added back to the server's data
                    // before it reaches the callback.
                    var page = request["page"].Check_Int();

                    var size = request["size"].Check_Int();

                    var uri = Config.ServerURL + "/Account/Moneylog";
                    // The whole request, page and size included, is re-parsed and sent as the post
                    // body.
                    var res = HttpModule.HttpPost_WithAuth(uri, JsonConvert.DeserializeObject(json));

                    bool success = false;

                    JObject jData = null;

                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null && (EnumErrorCode)jData["status"].Check_Int() == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    // Script can only be run on the UI thread, so the outcome is captured in
                    // success and jData and handled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // For a request {"page":2,"size":20}, the callback receives the
                            // server's data with page 2 and size 20 set on it.
                            jData["data"]["page"] = page;

                            jData["data"]["size"] = size;

                            // The callback name and serialized data form a call: callback show
                            // with data {"a":1} runs show({"a":1}).
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            // A non-OK status, a body that is not an object and a non-success
                            // status all lead to this same alert.
                            parentForm.ExecuteJavascript("alert('" + Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("GetMonetaryIncome_Error:" + e.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 获取头动争夺战人数
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetHeadToHeadChallengersCount(string json, string callback)
        {
            // Same flow as GetMonetaryIncome, without reading the request or adding page and size.
            new System.Threading.Thread((System.Threading.ThreadStart)delegate
            {
                try
                {
                    var uri = Config.ServerURL + "/Account/YYBTCount";
                    var res = HttpModule.HttpPost_WithAuth(uri, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject jData = null;

                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null && (EnumErrorCode)jData["status"].Check_Int() == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("GetMonetaryIncome_Error:" + e.ToString());
                }
            }).Start();
        }
    }
}
