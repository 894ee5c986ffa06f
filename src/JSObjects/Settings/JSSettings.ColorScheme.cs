/*
 * Both methods fetch color scheme data from the server for page script and answer through a named
 * JavaScript callback. Each runs on a thread-pool task, posts the caller's JSON with
 * authentication to the search endpoint, and counts the call as successful only for HTTP 200 plus
 * a parsed JSON object whose Config.Success field maps to EnumErrorCode.success. The result is
 * then handed to parentForm on the UI thread, either as a callback call with the response's "data"
 * or as an error alert. LoadColorScheme also copies the request's page and size into the returned
 * data.
 */
using System;
using System.Threading.Tasks;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;
using System.Net;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 加载配色方案
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void LoadColorScheme(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jObj = JsonConvert.DeserializeObject<JObject>(json);
                    if (jObj == null)
                    {
                        // A request that parses to null ends the task here, so the page gets
                        // neither the callback nor an alert.
                        return;
                    }

                    // Page and size are read before the request so they can be written back into
                    // the response data later.
                    int page = CheckData.Check_Int(jObj["page"]);
                    int size = CheckData.Check_Int(jObj["size"]);

                    string url = Config.ServerURL + "/v1/color_scheme/search";

                    // The whole request object, page and size included, is passed on as the POST
                    // body.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    // Stays false for a non-200 status, a body that is not a JSON object, or any
                    // error code other than success; all three lead to the alert.
                    bool success = false;
                    JObject jData = null;

                    // Http请求处理成功
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null)
                        {
                            // 请求服务器成功
                            EnumErrorCode ret = (EnumErrorCode)CheckData.Check_Int(jData[Config.Success]);
                            success = (ret == EnumErrorCode.success);
                        }
                    }

                    // Script execution goes through the UI thread; the locals set on the task are
                    // read inside this delegate.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success == true)
                        {
                            // For a request of {"page":2,"size":10}, data gets page 2 and size 10,
                            // replacing any values the server returned under those names.
                            jData["data"]["page"] = (JToken)page;
                            jData["data"]["size"] = (JToken)size;

                            string script = "";
                            // The callback name is inserted as given, so callback "onLoad" with
                            // data {"a":1} yields onLoad({"a":1});.
                            script = script + callback + "(";
                            script = script + JsonConvert.SerializeObject(jData["data"], Formatting.None);
                            script = script + ");";

                            parentForm.ExecuteJavascript(script);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("MI.UI.ShowAlert('" + Setting.String1 + "', 'error');");
                        }
                    });
                }
                catch (Exception e)
                {
                    // An exception thrown on the task is only logged, and the page then receives
                    // no response.
                    LogHelper.Log("LoadColorScheme:" + e.ToString());
                }
            });
        }
        /// <summary>
        /// 加载配色方案
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void LoadColorSchemeDetail(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/v1/color_scheme/search";

                    // Unlike LoadColorScheme, the request is not checked for null and no paging
                    // values are copied back.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject jData = null;

                    // Http请求处理成功
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null)
                        {
                            // 请求服务器成功
                            EnumErrorCode ret = (EnumErrorCode)CheckData.Check_Int(jData[Config.Success]);
                            success = (ret == EnumErrorCode.success);
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success == true)
                        {
                            string script = "";
                            script = script + callback + "(";
                            script = script + JsonConvert.SerializeObject(jData["data"], Formatting.None);
                            script = script + ");";

                            parentForm.ExecuteJavascript(script);
                        }
                        else
                        {
                            // This uses a different alert text from the one in LoadColorScheme.
                            parentForm.ExecuteJavascript("MI.UI.ShowAlert('" + Setting.String52 + "', 'error');");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("LoadColorSchemeDetail:" + e.ToString());
                }
            });
        }

    }
}
