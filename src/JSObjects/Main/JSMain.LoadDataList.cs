/*
 * Bridge methods that post a page-supplied JSON parameter to the getVal_Base gateway and return
 * the reply through a CefSharp IJavascriptCallback. LoadDataNoAuth and LoadDataListNoAuth return
 * only the reply's data member when its code is success. LoadDataList returns the whole reply
 * whatever its code. Whenever nothing is returned, a script built from Setting.String1, the
 * request parameters and Setting.String3 runs on the form instead, with ToScriptJson preparing the
 * parameters for embedding.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        private static string ToScriptJson(JToken token)
        {
            return JsonConvert.SerializeObject(token, new JsonSerializerSettings { Formatting = Formatting.None, StringEscapeHandling = StringEscapeHandling.EscapeHtml });
        }

        #region LoadDataNoAuth 加载单个数据不鉴权
        public void LoadDataNoAuth(string param, IJavascriptCallback callback)
        {
            try
            {

                // The request type in the URL is fixed; only the posted parameters differ between
                // calls.
                string actionUrl = Config.ServerURL + "/MainGateway.ashx?requestType=getVal_Base";
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;

                // A param that is not a JSON object makes Parse throw, which the catch logs; no
                // callback or script runs.
                JObject jParam = JObject.Parse(param);
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(actionUrl, jParam);
                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // An OK status with a body that is not a JSON object also throws here and ends
                    // in the log.
                    jData = JObject.Parse(httpResult.Html);
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // On success the callback gets only the data member, serialized as a JSON
                    // string. Any other code, or a non-OK status, runs the error script that
                    // echoes the request parameters.
                    if (code == EnumErrorCode.success)
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    else
                        parentForm.ExecuteJavascript(Setting.String1 + ToScriptJson(jParam) + Setting.String3);
                }));

            }
            catch (Exception ex)
            {
                // The original param text prefixes the log entry so the failing request can be
                // identified.
                LogHelper.Log(param + ex.ToString());
            }

        }
        #endregion

        #region LoadDataList 加载多个数据
        public void LoadDataList(string param, IJavascriptCallback callback)
        {
            try
            {

                // Errors up to BeginInvoke are caught here. Errors thrown later inside the queued
                // action run on the UI thread and never reach this catch.
                BeginThread_LoadDataList(param, callback);

            }
            catch (Exception ex)
            {
                LogHelper.Log(param + ex.ToString());
            }

        }

        /// <summary>
        /// This method has no try of its own, so a direct caller gets HTTP or parse exceptions.
        /// </summary>
        public void BeginThread_LoadDataList(string param, IJavascriptCallback callback)
        {
            string actionUrl = Config.ServerURL + "/MainGateway.ashx?requestType=getVal_Base";
            JObject jData = null;

            // Parsing and posting run on the calling thread before anything is queued.
            JObject jParam = JObject.Parse(param);
            HttpResult httpResult = HttpModule.HttpPost_WithAuth(actionUrl, jParam);
            if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // A non-OK status leaves jData null, which selects the error script below.
                jData = JObject.Parse(httpResult.Html);
            }

            // Queues the action without waiting for the UI thread.
            parentForm.BeginInvoke(new Action(() =>
            {
                // The whole reply goes to the callback whatever its code is, as {code, data} with
                // data a JSON string. The error script runs only when the HTTP status was not OK.
                if (jData != null)
                    callback.ExecuteAsync(new { code = jData["code"], data = JsonConvert.SerializeObject(jData, Formatting.None) });
                else
                    parentForm.ExecuteJavascript(Setting.String1 + ToScriptJson(jParam) + Setting.String3);
            }));
        }
        #endregion

        #region LoadDataList 加载多个数据 注:不鉴权
        /// <summary>
        /// Same steps as LoadDataNoAuth: only the data member is returned, and only when the reply
        /// code is success.
        /// </summary>
        public void LoadDataListNoAuth(string param, IJavascriptCallback callback)
        {
            try
            {
                string actionUrl = Config.ServerURL + "/MainGateway.ashx?requestType=getVal_Base";
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;

                // 直接
                JObject jParam = JObject.Parse(param);
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(actionUrl, jParam);
                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JObject.Parse(httpResult.Html);
                    if (jData != null)
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    else
                        parentForm.ExecuteJavascript(Setting.String1 + ToScriptJson(jParam) + Setting.String3);
                }));

            }
            catch (Exception ex)
            {
                LogHelper.Log(param + ex.ToString());
            }

        }
        #endregion

    }
}
