/*
 * Lists device bindings that are not yet active and activates a device for the page, each by
 * running an authenticated HTTP post on a pool thread and answering on the UI thread.
 * SearchNotActiveDeviceList reports to a global function named by a string, and writes the
 * requested page and size back into the returned data object. UpdateDeviceActive answers through
 * an IJavascriptCallback handle instead. In both methods, failure is reported as an object with
 * success false and a message taken from Res.Setting.String1.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void SearchNotActiveDeviceList(string json, string callback)
        {
            // There is no outer try, and the method returns as soon as the work is queued;
            // exceptions during the request are only logged and leave the page without an answer.
            Task.Run(() =>
            {
                try
                {
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(json);
                    if (jobj == null)
                    {
                        return;
                    }
                    // Page and size are read before the post so they can be written back into the
                    // reply; Check_Int turns the tokens into ints.
                    var page = jobj["page"].Check_Int();
                    var size = jobj["size"].Check_Int();
                    var url = Config.ServerURL + "/runtimeInfo/getNoActiveBindPage";
                    // The page's whole JSON, page and size included, is sent as the request body.
                    var res = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        var isSuccess = jData != null;
                        if (isSuccess)
                        {
                            // The code is looked up under ConstString.code here, not Res.Str.code
                            // as in the ClientInfo calls.
                            var code = (EnumErrorCode)jData[ConstString.code].Check_Int();
                            var result = code == EnumErrorCode.success;
                            if (result)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Adds or overwrites page and size inside the data object; for
                            // example, a request with page 2 and size 20 yields data carrying page
                            // 2 and size 20, whatever the server returned for those keys.
                            jData["data"]["page"] = (JToken)page;
                            jData["data"]["size"] = (JToken)size;
                            var data = JsonConvert.SerializeObject(jData["data"], Formatting.None);
                            parentForm.ExecuteJavascript(callback + "(" + data + ")");
                        }
                        else
                        {
                            // The anonymous object serializes to {"success":false,"message":...},
                            // and the callback receives it in place of the data.
                            var error = JsonConvert.SerializeObject(new { success = false, message = Res.Setting.String1 }, Formatting.None);
                            parentForm.ExecuteJavascript(callback + "(" + error + ")");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("SearchNotActiveDeviceList:" + e.ToString());
                }
            });
        }

        public void UpdateDeviceActive(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    // A null or empty param ends the task without calling the callback.
                    if (string.IsNullOrEmpty(param))
                    {
                        return;
                    }
                    string url = Config.ServerURL + "/runtimeInfo/active";
                    // Param is parsed only to be reposted; unparsable text throws here and is
                    // logged below.
                    var res = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    bool success = false;
                    JObject jData = null;
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        var isSuccess = jData != null;
                        if (isSuccess)
                        {
                            var code = (EnumErrorCode)jData[ConstString.code].Check_Int();
                            var result = code == EnumErrorCode.success;
                            if (result)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // ExecuteAsync passes the serialized data as one string argument, so
                            // the page receives JSON text rather than an object.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        }
                        else
                        {
                            // The failure payload uses the same {success:false,message} shape as
                            // SearchNotActiveDeviceList.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(new { success = false, message = Res.Setting.String1 }, Formatting.None));
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("UpdateDeviceActive:" + e.ToString());
                }
            });
        }
    }
}
