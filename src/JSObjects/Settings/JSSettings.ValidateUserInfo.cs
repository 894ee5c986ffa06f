/*
 * These two page-callable methods send a JSON payload from page script to a server endpoint as an
 * authenticated POST, then report the outcome back to the page on the UI thread. Both follow the
 * same path and differ only in the endpoint. When the response's code field equals the success
 * value, the response's data member is passed to the named script callback; otherwise a fixed
 * alert is run in the page.
 */
using System;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using System.Net;
using System.Windows.Forms;
using LandaTix.Forms;
using LandaTix.Res;
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        //校验用户信息
        public void Validate_UserInfo(string json, string callback)
        {
            try
            {
                
                string strUrl = Config.ServerURL + ConstHelper.Html_User_ValidateUserInfo;
                // Input that is not a JSON object throws and is logged below; a JSON null yields
                // null, and the method returns without any callback or alert.
                JObject jObj = JsonConvert.DeserializeObject<JObject>(json);
                if (jObj == null)
                {
                    return;
                }
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(strUrl, JsonConvert.SerializeObject(jObj));
                bool success = false;
                JObject jData = null;
                // A non-OK status, a body that parses to something other than an object, or any
                // code other than success leaves success false, which leads to the alert.
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        int code = Code.Common.CheckData.Check_Int(jData[ConstHelper.Prop_code]);
                        if (code == (int)EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                // The lambda reads success and jData, which are set on the calling thread before
                // it runs.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // The data member is serialized compactly and then wrapped as a
                        // single-quoted JavaScript string literal, so data {"a":1} runs
                        // callback('{"a":1}'); a missing data member gives callback('null').
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData[ConstHelper.Prop_data], Formatting.None), '\'') + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ConstHelper.JsAlertPrefix + Setting.String52 + ConstHelper.JsAlertSuffix);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only failures thrown here are logged; the page then gets neither a callback nor
                // an alert.
                Code.Common.LogHelper.Log(ConstHelper.RequestException + ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as Validate_UserInfo, but posts to the submit endpoint.
        /// </summary>
        public void Submit_UserInfo(string json, string callback)
        {
            try
            {
                string strUrl = Config.ServerURL + ConstHelper.Html_User_SubmitUserInfo;
                JObject jObj = JsonConvert.DeserializeObject<JObject>(json);
                if (jObj == null)
                {
                    return;
                }
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(strUrl, JsonConvert.SerializeObject(jObj));
                bool success = false;
                JObject jData = null;
                if (httpResult.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    if (jData != null)
                    {
                        int code = Code.Common.CheckData.Check_Int(jData[ConstHelper.Prop_code]);
                        if (code == (int)EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // The callback again receives the data as a single-quoted JSON string, not
                        // as a parsed object.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData[ConstHelper.Prop_data], Formatting.None), '\'') + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ConstHelper.JsAlertPrefix + Setting.String52 + ConstHelper.JsAlertSuffix);
                    }
                });
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log(ConstHelper.RequestException + ex.ToString());
            }

        }



    }
}
