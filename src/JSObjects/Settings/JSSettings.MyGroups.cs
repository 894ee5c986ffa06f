/*
 * Both methods take a JSON request string and the name of a JavaScript function, then do their
 * work on a background task. The request goes to a server endpoint with HttpPost_WithAuth; an
 * asset_type of 5 picks a second endpoint. A result counts as a success only when the response is
 * OK and its err_code maps to success. Back on the UI thread through parentForm, the page either
 * gets its callback with the response's data or an alert.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置相关。
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取自己的群列表。
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetMyGroups(string json, string callback)
        {
            // The method returns before the request finishes, so the page gets its result only
            // through the callback or the alert.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(json);
                    string url;
                    bool success;
                    int page;
                    int size;
                    // If the input parses to null, the task ends here, and the page gets neither a
                    // callback nor an alert.
                    if (jData == null)
                    {
                        return;
                    }

                    // Page and size are read here so they can be written back into the response
                    // data later.
                    page = CheckData.Check_Int(jData["page"]);
                    size = CheckData.Check_Int(jData["size"]);
                    url = Config.ServerURL + "/group/queryMyGroup";
                    if (CheckData.Check_Int(jData["asset_type"]) == 5)
                    {
                        url = Config.ServerURL + "/group/queryMyAsset";
                    }

                    // The body sent is the whole request re-parsed, so page, size and asset_type
                    // all go to the server.
                    var response = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(json));

                    // jData is reused for the response; success stays false unless the status is
                    // OK, the body is a JSON object and err_code is success.
                    success = false;
                    jData = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(response.Html) as JObject;
                        if (jData != null)
                        {
                            var errCode = (EnumErrorCode)CheckData.Check_Int(jData["err_code"]);
                            if (errCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The response data gets page and size added, so the callback can tell
                            // which page the list belongs to.
                            jData["data"]["page"] = page;
                            jData["data"]["size"] = size;
                            // The call is built as callback(data); for example, onGroups with data
                            // {"list":[]} and page 1, size 20 becomes
                            // onGroups({"list":[],"page":1,"size":20}).
                            parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData["data"], Formatting.None), ")"));
                        }
                        else
                        {
                            // On failure only the alert runs, and the callback is never called.
                            parentForm.ExecuteJavascript(string.Concat("alert('", Res.Setting.String1, "')"));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A failure inside the task is logged, and the page gets no response.
                    LogHelper.Log("获取群组失败：" + ex.ToString());
                }
            });
        }

        public void GetMySettings(String json, String callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(json);
                    if (jData == null)
                    {
                        return;
                    }

                    String req_url = Config.ServerURL + "/person/querySetting";
                    if (CheckData.Check_Int(jData["asset_type"]) == 5)
                    {
                        req_url = Config.ServerURL + "/person/queryMyAsset";
                    }

                    Newtonsoft.Json.Linq.JObject res = null;

                    // The body is the full request, just as in GetMyGroups.
                    var httpResult = HttpModule.HttpPost_WithAuth(req_url, Newtonsoft.Json.JsonConvert.DeserializeObject(json));
                    bool success = false;

                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        res = Newtonsoft.Json.JsonConvert.DeserializeObject(httpResult.Html) as Newtonsoft.Json.Linq.JObject;

                        if (res != null)
                        {
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(res["err_code"]);
                            success = errCode == EnumErrorCode.success;
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Unlike GetMyGroups, the data is passed to the callback without any
                            // added fields.
                            this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(res["data"], Newtonsoft.Json.Formatting.None), ")"));
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(string.Concat("alert('", Res.Setting.String52, "')"));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Errors here are logged only, and the page gets no callback.
                    LogHelper.Log(string.Concat("获取好友列表异常：", ex.ToString()));
                }
            });
        }
    }
}
