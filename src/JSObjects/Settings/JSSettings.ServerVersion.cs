/*
 * Three handlers forward a JSON parameter string to a server endpoint and report the outcome to
 * the settings form's page by running script on it. Each builds the URL from Config.ServerURL plus
 * a numeric suffix and sends an authenticated POST with the deserialized parameter. A reply counts
 * as successful only when the status is 200, the body parses as a JSON object and its "code" field
 * converts to success. The script runs through InvokeOnUiThreadIfRequired so it reaches the form
 * on its UI thread. Exceptions thrown before that point are only logged, and then no script runs.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void GetServerVersion(string param)
        {
            try
            {
                // The number is concatenated onto the base URL as text, so it becomes the last
                // part of the endpoint address.
                string url = Config.ServerURL + 102841;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Code starts as success and is only overwritten by a parsed reply. For a status
                // of 500, jData stays null, so the null check in the lambda still picks the error
                // branch.
                EnumErrorCode code = EnumErrorCode.success;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // The `as` cast yields null when the body is a JSON array or scalar, which
                    // also leads to the error branch.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                // The lambda captures code and jData, which are fixed once the request has
                // finished.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // On success, the "data" field is serialized without indentation and placed
                    // between BottomProm and BottomSuccess, so the page receives it as part of a
                    // script.
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        (parentForm as FSettings).ExecuteJavascript(BottomProm + JsonConvert.SerializeObject(jData["data"], Formatting.None) + BottomSuccess);
                    }
                    else
                    {
                        (parentForm as FSettings).ExecuteJavascript(BottomError + Setting.String5);
                    }
                });
            }
            catch (Exception ex)
            {
                // The numeric prefix is joined to the exception text in the log entry.
                LogHelper.Log(104571 + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same request and check steps as GetServerVersion, but with its own endpoint
        /// suffix, error text and log prefix.
        /// </summary>
        public void GetEditHistoryInfo(string param)
        {
            try
            {
                string url = Config.ServerURL + 102771;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.success;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        (parentForm as FSettings).ExecuteJavascript("");
                    }
                    else
                    {
                        (parentForm as FSettings).ExecuteJavascript(BottomError + Setting.String7);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(106102 + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same flow again, with the suffix, error text and log prefix for this
        /// request.
        /// </summary>
        public void GetServerVersionAll(string param)
        {
            try
            {
                string url = Config.ServerURL + 106036;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.success;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        (parentForm as FSettings).ExecuteJavascript("");
                    }
                    else
                    {
                        (parentForm as FSettings).ExecuteJavascript(BottomError + Setting.String3);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(106094 + ex.ToString());
            }
        }
    }
}
