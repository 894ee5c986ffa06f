/*
 * Bridges the settings page's script calls for the log and safe views to the server. Each public
 * method takes a JSON string, sends it to a server endpoint with auth on a background task, and
 * reads "code" from the reply. It then switches to the UI thread to run script back in the page.
 * The markers below are joined around each payload to build that script, and the batch-send result
 * helper follows the same scheme.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// A tip message goes between this marker and ScriptTipEnd; the batch no-data case closes
        /// with ScriptBatchSendNoDataEnd instead.
        /// </summary>
        private const string ScriptTipStart = "<tip-script-start>";
        private const string ScriptTipEnd = "<tip-script-end>";
        private const string ScriptBatchSendSuccess = "<batch-send-success-script>";
        private const string ScriptBatchSendNoDataEnd = "<batch-send-no-data-script-end>";
        private const string ScriptSecuritySafeStart = "<security-safe-script-start>";
        private const string ScriptCallEnd = "<script-call-end>";
        private const string ScriptClearSuccess = "<clear-success-script>";

        /// <summary>
        /// 保险柜（日志）——清空指定类型的记录
        /// </summary>
        public void ClearByType(string param, object callback)
        {
            // The HTTP call runs off the UI thread, so the page stays responsive while the server
            // replies.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/LogSensitive/Remove";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Stays error unless the status is OK and the body parses to a JSON object, so
                    // a failed request or a non-object body both show the String52 tip.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    // ExecuteJavascript is called from the UI thread, reached through this
                    // marshalling call.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                            parentForm.ExecuteJavascript(ScriptClearSuccess);
                        else
                            parentForm.ExecuteJavascript(ScriptTipStart + Res.Setting.String52 + ScriptTipEnd);
                    });
                }
                catch (Exception ex)
                {
                    // An exception is only logged; no script runs, so the page gets no tip for it.
                    LogHelper.Log("ClearByType:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取-保险柜
        /// <para>{page:1,size:30}</para>
        /// </summary>
        public void GetSecuritySafe(string param, object callback)
        {
            Task.Run(() =>
            {
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                try
                {
                    JObject jParam = JsonConvert.DeserializeObject<JObject>(param);
                    // Input that is null or the JSON literal null gives no object, so the method
                    // returns without any request or script.
                    if (jParam == null)
                        return;
                    // page and size are read here so they can be written back into the reply data
                    // below.
                    int page = CheckData.Check_Int(jParam["page"]);
                    int size = CheckData.Check_Int(jParam["size"]);

                    string url = Config.ServerURL + "/Insurance/GetPaging";
                    // The whole parsed object is sent, not just page and size, so any extra keys
                    // reach the server too.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, jParam);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        jData = null;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // For example, input {page:2,size:30} adds page 2 and size 30 to the
                            // data object before it is serialized between the security-safe start
                            // and call-end markers.
                            jData[ResultDataKey]["page"] = page;
                            jData[ResultDataKey]["size"] = size;
                            parentForm.ExecuteJavascript(ScriptSecuritySafeStart + JsonConvert.SerializeObject(jData[ResultDataKey], Formatting.None) + ScriptCallEnd);
                        }
                        else
                            parentForm.ExecuteJavascript(ScriptTipStart + Res.Setting.String1 + ScriptTipEnd);
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetSecuritySafe:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Maps a batch-send result code to one of three scripts: the success script, the no-data
        /// tip (String47), or the general String52 tip for every other code.
        /// </summary>
        private void ShowBatchSendResult(EnumErrorCode code)
        {
            if (code == EnumErrorCode.success)
                parentForm.ExecuteJavascript(ScriptBatchSendSuccess);
            else if (code == EnumErrorCode.batchsend_no_data)
                parentForm.ExecuteJavascript(ScriptTipStart + Res.Public.String47 + ScriptBatchSendNoDataEnd);
            else
                parentForm.ExecuteJavascript(ScriptTipStart + Res.Setting.String52 + ScriptTipEnd);
        }
    }
}
