/*
 * Both methods post a JSON request from the page to a server endpoint with an authenticated
 * request and report the outcome by running script on the parent form's UI thread. On success, the
 * named callback receives the response's data field. Any failure runs one fixed script instead.
 * The two methods differ only in the endpoint path appended to Config.ServerURL and in their log
 * prefix. Exceptions are caught and logged, so neither method throws to its caller.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Forms;
using LandaTix.Res;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using System.Net;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 获取我的黑名单
        /// <summary>
        /// 获取我的黑名单
        /// </summary>
        public void GetBlack(string json, string callback)
        {
            // Errors from the request, the parsing or the hand-off to the UI thread all land in
            // the catch block below, where they are only logged.
            try
            {
                string url = Config.ServerURL + FlyScreenInformation.String16;
                // The incoming json text is parsed into a generic object and sent as the body, so
                // malformed json throws here.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jData;
                bool success;
                // Success needs a 200 status, a body that parses to a JSON object, and an
                // error-code field equal to EnumErrorCode.success. Any other status leaves jData
                // null.
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    // Valid JSON that is not an object, such as an array, becomes null through the
                    // as cast and counts as failure.
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode nErrorCode = (EnumErrorCode)CheckData.Check_Int(jData[FlyScreenInformation.String9]);
                        success = nErrorCode == EnumErrorCode.success;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    jData = null;
                    success = false;
                }
                // Both flags are settled before this point, and jData is read only when success is
                // true, so it is never null inside the delegate.
                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    if (success)
                    {
                        // The callback text is joined with the data field, serialized on one line,
                        // between the String15 and String11 pieces.
                        parentForm.ExecuteJavascript(callback + FlyScreenInformation.String15 + JsonConvert.SerializeObject(jData[FlyScreenInformation.String10], Formatting.None) + FlyScreenInformation.String11);
                    }
                    else
                    {
                        // The same script runs whichever check failed, so the page cannot tell the
                        // causes apart.
                        parentForm.ExecuteJavascript(FlyScreenInformation.String58 + Setting.String52 + FlyScreenInformation.String59);
                    }
                }));
            }
            catch (Exception ex)
            {
                // The endpoint path leads the log line, which separates this method's entries from
                // RemoveBlack's.
                LogHelper.Log(FlyScreenInformation.String16 + FlyScreenInformation.String60 + ex.ToString());
            }
        }
        #endregion

        #region 删除黑名单
        /// <summary>
        /// 删除黑名单
        /// </summary>
        public void RemoveBlack(string json, string callback)
        {
            // This follows the same flow as GetBlack. Only the endpoint path and the log prefix
            // differ.
            try
            {
                string url = Config.ServerURL + FlyScreenInformation.String17;
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jData;
                bool success;
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode nErrorCode = (EnumErrorCode)CheckData.Check_Int(jData[FlyScreenInformation.String9]);
                        success = nErrorCode == EnumErrorCode.success;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    jData = null;
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    if (success)
                    {
                        parentForm.ExecuteJavascript(callback + FlyScreenInformation.String15 + JsonConvert.SerializeObject(jData[FlyScreenInformation.String10], Formatting.None) + FlyScreenInformation.String11);
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(FlyScreenInformation.String58 + Setting.String52 + FlyScreenInformation.String59);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(FlyScreenInformation.String17 + FlyScreenInformation.String60 + ex.ToString());
            }
        }
        #endregion
    }
}
