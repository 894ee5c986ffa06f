/*
 * Two methods let page script send a JSON request to the server's /api/ endpoint as an
 * authenticated POST, running it on a thread-pool thread. If the HTTP status is OK and the reply's
 * "code" field equals success, the reply's "data" field is serialized compactly and passed to the
 * script callback. Otherwise a notie alert is shown in the page. The result is handed back through
 * parentForm so that it is delivered on the UI thread.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Record;
using NPOI.POIFS.Properties;
using System;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public async Task ExecutePostAsync(string json, IJavascriptCallback callback)
        {
            // Task.Run keeps the blocking HTTP call off the calling thread.
            await Task.Run(() =>
            {
                try
                {
                    string apiUrl = Config.ServerURL + "/api/";
                    // Deserializing without a target type accepts any JSON value, not only an
                    // object.
                    HttpResult res = HttpModule.HttpPost_WithAuth(apiUrl, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    bool isOK = res.StatusCode == System.Net.HttpStatusCode.OK;

                    if (isOK)
                    {
                        // The "as" cast yields null for an array, primitive or JSON null body,
                        // which leaves success false and leads to the alert.
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;

                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                                success = true;
                        }
                    }

                    // Both the callback and the page script are run on the UI thread via
                    // parentForm.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript($"notie.alert(1, '{Setting.String52}<br>错误:19316', 20)");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // On this path neither the callback nor the alert runs, so the script gets no
                    // reply.
                    LogHelper.Log("接口返回错误：" + ex.ToString());
                }
            });
        }

        public async Task ExecuteGetAsync(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    string apiUrl = Config.ServerURL + "/api/";
                    // Unlike the POST variant, the parameter must be a JSON object; anything else
                    // throws and is only logged.
                    HttpResult res = HttpModule.HttpPost_WithAuth(apiUrl, JObject.Parse(param));
                    // Defaulting to error sends any non-OK status down the alert branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    bool isOK = res.StatusCode == System.Net.HttpStatusCode.OK;

                    if (isOK)
                    {
                        // A body that is not a JSON object throws here and ends in the catch below
                        // rather than in an alert.
                        jData = JObject.Parse(res.Html);

                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript($"notie.alert(1,'{Public.String33}<br>错误:19316',20)");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("接口返回错误：" + ex.ToString());
                }
            });
        }
    }
}
