/*
 * Sends a proxy-server setting, given as JSON from the page, to the server on a background task.
 * It reads a result code from the JSON reply, then on the UI thread either calls the page's
 * callback or shows an alert.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {
        /// <summary>
        /// 设置代理服务器
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void SetAgentServer(string param, CefSharp.IJavascriptCallback jscb)
        {

            // The request runs off the calling thread, and exceptions stay inside this task rather
            // than reaching the caller.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + Setting.String57;
                    //请求服务器
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Defaults to error, so a non-OK status or a reply that is not a JSON object
                    // leads to the alert.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The as cast yields null when the body parses to an array or a single
                        // value.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String53]);
                    }
                  

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                           jscb.ExecuteAsync();
                        }
                        else
                        {
                            // The result code is the format argument, so the alert reports which
                            // code came back.
                            AlertBox.ExecuteAsync("", string.Format(Setting.String1 + Language.String5 + Setting.String1, code));
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    // Only logs, so the page's callback is never invoked on failure.
                    LogHelper.Log(Setting.String59 + ex.ToString());
                }
            });
        }
    }
}
