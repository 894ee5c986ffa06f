/*
 * Two methods called from the page's JavaScript post the caller's JSON to server endpoints with
 * authentication and read an error-code field from the JSON reply. They then report back on the UI
 * thread. On success the JavaScript callback runs, with the reply's data for GetInfo and with no
 * arguments for CallApi. Otherwise a resource string is passed to the page's app.getInfo function.
 * Exceptions raised before the UI call are only logged, so neither path runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using System;
using System.Net;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 跟UI进行交互用的类
    /// </summary>
    public partial class JSMain
    {
        public void GetInfo(string param,IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/getInfo";
                // JObject.Parse throws if param is not a JSON object, and the catch below then
                // handles it.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                JObject jData = null;
                // Starts as error, so a non-OK status or an unparsed reply both take the failure
                // branch.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(result.Html);
                }
                if (jData != null)
                {
                    // The field name comes from the error member's description, and Check_Int
                    // turns that token into the numeric code.
                    code = (EnumErrorCode)CheckData.Check_Int(jData[EnumErrorCode.error.GetEnumDescription()]);
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // jData is non-null here because success can only be set after a reply was
                        // parsed; its data node is sent as compact JSON.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                    }
                    else
                    {
                        // The resource string sits inside single quotes in the script text.
                        parentForm.ExecuteJavascript($"app.getInfo('{Res.Setting.String1}');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log( $"调用get_params_info接口报错,错误原因:{ex.ToString()}");
            }
        }

        /// <summary>
        /// 接口调用
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void CallApi(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/callApi";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    JObject jData = (JObject)JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[EnumErrorCode.error.GetEnumDescription()]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Only success is signalled; no reply data goes back to the page.
                        callback.ExecuteAsync();
                    }
                    else
                    {
                        parentForm.ExecuteJavascript($"app.getInfo('{Res.Setting.String52}');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log($"调用callApi接口报错,错误原因:{ex.ToString()}");
            }
        }
    }
}
