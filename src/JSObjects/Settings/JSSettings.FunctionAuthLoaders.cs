/*
 * Fetches several pieces of server-side data for the settings page shown in a CefSharp browser and
 * hands each result to a JavaScript function of the same name in that page. Each loader posts to
 * an endpoint under Config.ServerURL with HttpModule.HttpPost_WithAuth and parses the JSON body.
 * It then uses Invoke to move onto parentForm's thread, where it calls the page function with the
 * body's data value or the literal string "error". Exceptions are logged and swallowed, so a call
 * that throws leaves the page without any callback. loadFunctionAuthCode alone chains two
 * requests, the second using an auth code read from the first.
 */
using System;
using System.Linq;
using LandaTix.Code.Common;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 功能权限用到的参数
        /// <summary>
        /// Gets an auth code through GetFunctionAuthCode for EnumFunction.douyin, then posts it
        /// with Config.APIURL to a second endpoint and reports that second response to the page's
        /// loadFunctionAuthCode function.
        /// </summary>
        private void loadFunctionAuthCode()
        {
            try
            {
                string authCode = string.Empty;
                HttpResult result = this.GetFunctionAuthCode(new { eFunction = EnumFunction.douyin });
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                // Starts as error so that a non-OK status, or a body that is not a JSON object,
                // leaves the call counted as failed.
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        // The code field is read as an int and cast to the enum; if it is missing
                        // or not numeric the conversion throws and the catch below logs it, so the
                        // page gets no callback.
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                if (code == EnumErrorCode.success)
                {
                    // Read only on success, when jData is known to be non-null; a missing data or
                    // authCode node throws and lands in the catch.
                    authCode = jData["data"]["authCode"].ToString();
                }
                // Without an auth code the method stops here without calling the page, whereas a
                // failed second request still reports "error".
                if (string.IsNullOrEmpty(authCode))
                {
                    return;
                }
                string serviceUrl = Config.ServerURL + "A1/CSC43";
                // Sends the configured API URL together with the code obtained above as the body
                // of an authenticated post.
                result = HttpModule.HttpPost_WithAuth(serviceUrl, new { apiUrl = Config.APIURL, authCode = authCode });
                if (result.Status == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                // Invoke runs the lambda on the thread that owns parentForm and blocks this method
                // until it finishes; the lambda reads code and jData as they stand at that moment.
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        // ExecuteScriptAsync calls the page's global loadFunctionAuthCode with one
                        // argument, the data value as returned by JsonBase.ReadString; the same
                        // function receives "error" on failure, so the script must tell the two
                        // apart.
                        parentForm.browser.ExecuteScriptAsync("loadFunctionAuthCode", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadFunctionAuthCode", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Logs the full exception text prefixed with the method name; nothing is rethrown.
                Common.Log.WriteLog_ForJs_Log(string.Format("loadFunctionAuthCode-exception,{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Posts eType 20 to the CSC45 endpoint and forwards the result to loadSocialListLink in
        /// the page.
        /// </summary>
        private void loadSocialListLink()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC45";
                // eType is the only field in the body; loadSocialListNumber posts to the same path
                // with a null body instead.
                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl, new { eType = 20 });
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                // The success check happens inside the lambda, but code and jData are already
                // final here because the request has completed.
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // jData is non-null whenever code is success, because code only changes
                        // after jData has been parsed as an object.
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadSocialListLink", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadSocialListLink", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadSocialListLink-exception,{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Posts with no body to CSC46 and hands the data value to loadAppUpdateVersion in the
        /// page, or "error" when the status is not OK or the code is not success.
        /// </summary>
        private void loadAppUpdateVersion()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC46";
                // A null body is passed straight to HttpPost_WithAuth; how it is sent depends on
                // that helper.
                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl, null);
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadAppUpdateVersion", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadAppUpdateVersion", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadAppUpdateVersion-exception,{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Same request-and-callback pattern as the other loaders, against CSC47, with the page
        /// callback loadRegistAssistant.
        /// </summary>
        private void loadRegistAssistant()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC47";
                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl, null);
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadRegistAssistant", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadRegistAssistant", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadRegistAssistant-exception,{0}", ex.ToString()));
            }
        }
        #endregion

        /// <summary>
        /// Same pattern against CSC48, reporting to loadExclusiveQuality in the page.
        /// </summary>
        private void loadExclusiveQuality()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC48";
                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl,null);
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadExclusiveQuality", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadExclusiveQuality", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadExclusiveQuality-exception,{0}", ex.ToString()));
            }
        }
        /// <summary>
        /// Posts with a null body to the same CSC45 path used by loadSocialListLink, but reports to
        /// a separate page function, loadSocialListNumber.
        /// </summary>
        private void loadSocialListNumber()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC45";

                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl,null);
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadSocialListNumber", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadSocialListNumber", "error");
                    }
                }));

            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadSocialListNumber-exception,{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Posts with no body to CSC44 and reports to loadInstallPackage in the page.
        /// </summary>
        private void loadInstallPackage()
        {
            try
            {
                string serviceUrl = Config.ServerURL + "A1/CSC44";

                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl, null);
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)(int)jData["code"];
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        parentForm.browser.ExecuteScriptAsync("loadInstallPackage", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadInstallPackage", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                Common.Log.WriteLog_ForJs_Log(string.Format("loadInstallPackage-exception,{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Variant of loadInstallPackage that identifies the account through query-string
        /// parameters instead of a body, and judges success by a boolean error field rather than a
        /// code field.
        /// </summary>
        private void loadInstallPackage_1()
        {
            try
            {
                // For AccountID 5, SID abc and OperatorID 7 this builds ServerURL +
                // "A1/CSC44?AID=5&SID=abc&OperatorID=7"; string.Concat appends the values as they
                // are, without URL encoding.
                string serviceUrl = string.Concat(Config.ServerURL, "A1/CSC44?AID=", Config.AccountID.ToString(), "&SID=", Config.SID, "&OperatorID=", Config.OperatorID.ToString());
                HttpResult result = HttpModule.HttpPost_WithAuth(serviceUrl, null);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool isok = result.Status == System.Net.HttpStatusCode.OK;
                if (isok)
                {
                    jData = JsonConvert.DeserializeObject(result.Result) as JObject;
                    if (jData != null)
                    {
                        // Success means error is present and false; a missing or non-boolean error
                        // field makes the cast throw, which is caught and logged without a page
                        // callback.
                        if (!(bool)jData["error"])
                        {
                            code = EnumErrorCode.success;
                        }
                    }
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        string resultJson = JsonBase.ReadString(jData, "data");
                        // Calls the same page function as loadInstallPackage, so the page handles
                        // both variants through one callback.
                        this.parentForm.browser.ExecuteScriptAsync("loadInstallPackage", resultJson);
                    }
                    else
                    {
                        //提示操作失败
                        parentForm.browser.ExecuteScriptAsync("loadInstallPackage", "error");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Uses the loadInstallPackage log prefix, so entries from both variants look alike
                // in the log.
                Common.Log.WriteLog_ForJs_Log(string.Format("loadInstallPackage-exception,{0}", ex.ToString()));
            }
        }
    }
}
