/*
 * Relays two update-related requests from the page to the server. Each method parses the page's
 * JSON argument, posts it to an endpoint under Config.ServerURL on a worker task, and reads
 * ErrorCode from the reply. Then, on the UI thread of parentForm, it either hands the reply's
 * RESULT_KEY to the JavaScript callback or shows an error tip through FMain.
 */
using System;
using System.Threading.Tasks;

using LandaTix.Res;
using LandaTix.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using System.Web;

using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.Net;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {

        public void CheckServerURL(string param, IJavascriptCallback callback)
        {
            // The HTTP round trip runs on a worker task, so the calling thread returns at once.
            Task.Run(() =>
            {
                try
                { 
                    string url = Config.ServerURL + "/api/Common/IsTelsaRen";

                    JObject jData = null;


                    // The code starts as error, so a non-OK status or a reply body that is not a
                    // JSON object falls through to the error tip.
                    EnumErrorCode code = EnumErrorCode.error;

                    // A malformed param throws here and lands in the catch, so neither the
                    // callback nor the tip runs.
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    bool isOk = (hr.StatusCode == HttpStatusCode.OK);

                    if (isOk)
                    {
                        // The "as" cast gives null when the body parses to an array or a plain
                        // value.
                        jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (jData != null)
                        {
                            // The number read from ErrorCode is cast straight to EnumErrorCode.
                            code = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                        }
                    }

                     //更新界面。
                     parentForm.InvokeOnUiThreadIfRequired(() =>
                     {
                         if (code == EnumErrorCode.success)
                         {
                             // jData is set whenever the code is success, so RESULT_KEY is read
                             // from a parsed object and sent compactly as the callback's only
                             // argument.
                             callback.ExecuteAsync(JsonConvert.SerializeObject(jData["RESULT_KEY"], Formatting.None));
                         }
                         else
                         {
                             (parentForm as FMain).ExecuteJavascript("tipError( '" + Setting.String1 + "')");
                         }
                     });



                }
                catch (Exception ex)
                {
                    // The failure is only logged, so the page gets no answer at all.
                    LogHelper.Log("异常：" + ex.ToString());
                }
            });
        }



        /// <summary>
        /// Uses the same request and reply flow as CheckServerURL against a different endpoint.
        /// </summary>
        public void DownloadFilesNeedByUpdate(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {


                    string url = Config.ServerURL + "/api/Common/DownloadFilesNeedByUpdate";

                    JObject jData = null;


                    EnumErrorCode code = EnumErrorCode.error;

                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    bool isOk = (hr.StatusCode == HttpStatusCode.OK);

                    if (isOk)
                    {
                        jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                        }
                    }

                    //更新界面。
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["RESULT_KEY"], Formatting.None));
                        }
                        else
                        {
                            (parentForm as FMain).ExecuteJavascript("tipError( '" + Setting.String1 + "')");
                        }
                    });



                }
                catch (Exception ex)
                {
                    LogHelper.Log("异常：" + ex.ToString());
                }
            });
        }
    }
}
