/*
 * Three JavaScript-callable handlers on the settings object each send a request to a remote
 * endpoint, parse the JSON reply, and then either run the page's callback or show a message in the
 * page. The two authenticated POST handlers block the calling thread until the reply arrives, then
 * move to the UI thread before touching the browser. The query handler runs its request in a
 * thread-pool task and returns at once. Exceptions are logged, not rethrown, so the page gets no
 * callback when one occurs.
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
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region JS自动升级
        public void JSCheckSoftUpdate(string param, IJavascriptCallback jscb)
        {
            try
            {
                string url = Config.ServerURL + "getSoftNewVersion";
                // The param string is deserialized before being posted, so malformed JSON throws
                // here and ends up in the log at the catch below.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starting at error means a non-OK status or a reply that is not a JSON object
                // takes the failure branch.
                EnumErrorCode eCode = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // The server's numeric code is cast straight to the enum, whereas
                        // JSUpdatePassword treats only 0 as success.
                        eCode = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    bool flag = eCode == EnumErrorCode.success;
                    if (flag)
                    {
                        // Only the reply's "data" member is passed back, serialized compactly.
                        jscb.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        // On failure no callback runs; the message is written into the page's #log
                        // element instead.
                        this.parentForm.ExecuteJavascript("$(\"#log\").html(\"" + LandaTix.Res.Setting.String52 + "\");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSCheckSoftUpdate:" + ex.ToString());
            }
        }
        #endregion

        public void JSQueryRemoteText(string json, IJavascriptCallback jsCallBack)
        {
            // The caller returns before the request finishes; exceptions inside the task are
            // caught and logged here, not seen by the caller.
            Task.Run(async () =>
            {
                try
                {
                    HttpResult result = HttpModule.HttpGet("https://api.example/query?q=" + json);
                    string value = string.Empty;
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // The reply must contain result[0].items.value.text[0]; if any level
                            // is missing, an exception goes to the catch, and the page gets
                            // neither the alert nor the callback.
                            value = CheckData.Check_String(jData["result"][0]["items"]["value"]["text"][0]);
                        }
                    }
                    // An empty value covers three cases: a non-OK status, a reply that is not an
                    // object, and an empty text.
                    if (string.IsNullOrEmpty(value))
                    {
                        // This script is sent to the browser directly from the task thread,
                        // without switching to the UI thread.
                        this.parentForm.webBrowser.ExecuteScriptAsync("alert(\"" + LandaTix.Res.Public.String19 + "\");");
                    }
                    else
                    {
                        await jsCallBack.ExecuteAsync(value);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSQueryRemoteText:" + ex.ToString());
                }
            });
        }

        public void JSUpdatePassword(string param, IJavascriptCallback jscb)
        {
            try
            {
                #region 修改登录密码
                string url = Config.ServerURL + "updatePassword";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // Only a server code of 0 counts as success; any other value, such as 1,
                        // maps to error.
                        code = CheckData.Check_Int(jData["code"]) == 0 ? EnumErrorCode.success : EnumErrorCode.error;
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    bool flag = code == EnumErrorCode.success;
                    if (flag)
                    {
                        // The callback runs with no arguments, so the page learns only that the
                        // password change succeeded.
                        jscb.ExecuteAsync();
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("$(\"#log\").html(\"" + LandaTix.Res.Setting.String52 + "\");");
                    }
                }));
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSUpdatePassword:" + ex.ToString());
            }
        }
    }
}
