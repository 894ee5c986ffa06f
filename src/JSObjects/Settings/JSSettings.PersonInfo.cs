/*
 * Runs on a pool thread: posts the page's JSON with auth to the updatebaseinfo action, then reads
 * errcode from the reply. The outcome is success only for HTTP 200, a JSON object body and an
 * errcode equal to EnumErrorCode.success. The tip script is then run on the form's UI thread. The
 * callback argument plays no part in the reply.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json.Serialization;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Posts the page's profile fields and then shows a success tip or an error tip.
        /// </summary>
        public void UpdatePersonInfo(string json, string callback)
        {
            Task.Run(() =>
            {
                bool success = false;
                try
                {
                    // The URL is Config.ServerURL followed directly by
                    // client_api.php?&action=updatebaseinfo; the string operations around the
                    // literal leave that text unchanged.
                    string url = Config.ServerURL + (string.Empty + "client_api.php?&action=updatebaseinfo").ToString();
                    LandaTix.Code.Common.HttpResult result;
                    Newtonsoft.Json.Linq.JObject jData = null;
                    bool httpSuccess = false, hasData = false;
                    LandaTix.Code.Enums.EnumErrorCode errorCode;
                    // If the page sends malformed JSON, this throws before any request is made,
                    // and the error is only logged.
                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    success = false;
                    jData = null;
                    httpSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (httpSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        hasData = !(jData == null);
                        if (hasData)
                        {
                            // The result code is read from the field errcode, not code or result
                            // as in the other settings calls.
                            errorCode = (LandaTix.Code.Enums.EnumErrorCode)(LandaTix.Code.Common.CheckData.Check_Int(jData[(string.Empty + "errcode").ToString()]));
                            bool rez;
                            rez = errorCode == LandaTix.Code.Enums.EnumErrorCode.success;

                            if (rez)
                            {
                                success = true;
                            }
                        }
                    }

                    // Both tips pass fixed resource texts, String29 or String52, inside double
                    // quotes; the javascript: prefix is part of the executed script.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            this.parentForm.ExecuteJavascript("javascript:showSuccessTip(\"" + Setting.String29 + "\")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript("javascript:showErrorTip(\"" + Setting.String52 + "\")");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("UpdatePersonInfo error:" + e.ToString());
                }
            });
        }
    }
}
