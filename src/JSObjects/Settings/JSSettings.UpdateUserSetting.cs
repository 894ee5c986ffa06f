/*
 * Lets browser JavaScript read and change settings on the server. Each callback method runs an
 * authenticated POST to a settings endpoint on a background task and reads the reply's "code"
 * field. It then switches to the parent form's UI thread to either show a failure message through
 * showBottomMsg or run the JavaScript callback. A call counts as successful only when the HTTP
 * status is OK, the body parses to a JSON object and its code equals success. Exceptions are
 * logged instead of being rethrown, and the string SaveSystemSetting overload passes its work to
 * the synchronous JObject overload.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 获取系统设置
        /// </summary>
        public void GetSystemSetting(string param, CefSharp.IJavascriptCallback jscb)
        {
            // Failures here have no try/catch: an exception faults the task, and the continuation
            // below logs it.
            Task.Run(() =>
            {
                string url =string.Concat(Config.ServerURL, "/api/Setting/getSetting");
                // The raw param string is posted as it is, whereas the update methods first turn
                // param into a JSON object.
                var result = HttpModule.HttpPost_WithAuth(url, param);
                Newtonsoft.Json.Linq.JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                }

                // A non-OK status, or a body that isn't a JSON object, leaves jData null and so
                // gives error without reading "code".
                EnumErrorCode code = jData == null ? EnumErrorCode.error : (EnumErrorCode)CheckData.Check_Int(jData["code"]);

                // Invoke runs the lambda on the UI thread and blocks this worker until it returns,
                // so an exception thrown on the UI side also faults the task.
                parentForm.Invoke(new Action(()=>
                {
                    bool success = code == EnumErrorCode.success;
                    if (!success)
                    {
                        // The message is placed between single quotes in the script as it is, with
                        // no escaping.
                        parentForm.ExecuteJavascript(string.Concat("showBottomMsg('",
                            Res.Setting.String52, "')"));
                    }
                    else
                    {
                        // The callback gets only the "data" member, as compact JSON text; if that
                        // member is missing, it gets the text null.
                        jscb.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None));
                    }
                }));
            })
            .ContinueWith(t =>
            {
                // Exception is non-null only when the task faulted, so successful runs log
                // nothing.
                if (t.Exception != null)
                {
                    LogHelper.Log(string.Concat("获取系统设置失败:", t.Exception.ToString()));
                }
            });
        }

        /// <summary>
        /// 更新设置
        /// </summary>
        public void UpdateSetting(string param, CefSharp.IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = string.Concat(Config.ServerURL, "/api/Setting/updateSetting");
                    // If param is not valid JSON, the parse throws before any request is sent, and
                    // the catch below logs it.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    Newtonsoft.Json.Linq.JObject data = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                    }
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data["code"]);
                    }

                    // InvokeOnUiThreadIfRequired marshals to the UI thread only when called from
                    // another thread; here it always is, since the code runs inside Task.Run.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;
                        if (!success)
                        {
                            parentForm.ExecuteJavascript(string.Concat("showBottomMsg('",
                                Res.Setting.String52, "')"));
                        }
                        else
                        {
                            // On success the callback runs with no arguments; the JavaScript side
                            // gets no data back.
                            jscb.ExecuteAsync();
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("更新设置失败：", ex.ToString()));
                }
            });
        }

        /// <summary>
        /// 更新用户设置
        /// </summary>
        public void UpdateUserSetting(string param, CefSharp.IJavascriptCallback jscb)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = string.Concat(Config.ServerURL, "/api/Setting/updateUserSetting");
                    // Same flow as UpdateSetting but posts to the per-user endpoint, with its own
                    // log text on failure.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    Newtonsoft.Json.Linq.JObject data = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                    }
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data["code"]);
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;
                        if (!success)
                        {
                            parentForm.ExecuteJavascript(string.Concat("showBottomMsg('",
                                Res.Setting.String52, "')"));
                        }
                        else
                        {
                            jscb.ExecuteAsync();
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("更新用户设置失败：", ex.ToString()));
                }
            });
        }

        /// <summary>
        /// 保存系统设置
        /// </summary>
        public void SaveSystemSetting(string json, CefSharp.IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    Newtonsoft.Json.Linq.JObject data_post =
                        (Newtonsoft.Json.Linq.JObject)JObject.Parse(json);
                    // Each save gets a fresh 32-hex-digit value; Add throws if the incoming JSON
                    // already has a "hashthis" property.
                    data_post.Add("hashthis", Guid.NewGuid().ToString("N"));

                    // Passing a JObject chooses the overload that returns HttpResult, not this
                    // string overload.
                    var result = this.SaveSystemSetting(data_post);

                    Newtonsoft.Json.Linq.JObject jData = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                    }
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    this.parentForm.Invoke(new Action(() =>
                    {
                        var success = code == EnumErrorCode.success;
                        if (!success)
                        {
                            // SerializeObject turns the text into a quoted, escaped JSON string
                            // literal, which is valid JavaScript. For example, with a reply
                            // message of bad, the call becomes showBottomMsg("<String52>:bad");
                            // when jData is null, Concat treats the null as empty and gives
                            // "<String52>:".
                            this.parentForm.ExecuteJavascript(string.Concat(
                                "showBottomMsg(",
                                JsonConvert.SerializeObject(string.Concat(
                                    Res.Setting.String52, ":",
                                    jData == null ? null : jData["message"])), ")"));
                        }
                        else
                        {
                            callback.ExecuteAsync();
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("保存系统设置失败：", ex.ToString()));
                }
            });
        }

        /// <summary>
        /// 保存系统设置
        /// </summary>
        public HttpResult SaveSystemSetting(Newtonsoft.Json.Linq.JObject setting)
        {
            // Runs synchronously on the caller's thread and hands back the raw result; checking
            // status and code is left to the caller.
            string url = string.Concat(Config.ServerURL, "/api/Setting/SaveSetting");
            // The setting object is serialized to JSON text before posting.
            var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.SerializeObject(setting));
            return result;
        }
    }
}
