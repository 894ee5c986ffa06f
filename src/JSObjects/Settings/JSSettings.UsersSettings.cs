/*
 * Two bridge methods let the settings page's script call the server. Each deserializes the page's
 * JSON argument, posts it with authentication to a Users endpoint, and treats the reply as
 * successful only when the status is 200, the body is a JSON object and its "result" equals
 * EnumErrorCode.success. Each then runs the named script callback on the form's UI thread through
 * the shared parentForm, passing either the reply's "data" or a localized failure title.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置页 JS类
    /// </summary>
    public partial class JSSettings
    {

        /// <summary>
        /// 获取设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetSettings(string json, string callback)
        {
            // Exceptions caught here are only logged, so the page callback is not run for them.
            try
            {
                string httpUrl = Config.ServerURL + "/api/Users/GetSettings";
                HttpResult hr = HttpModule.HttpPost_WithAuth(httpUrl, JsonConvert.DeserializeObject(json));
                // Stays false unless all three checks below pass; any other status code also leads
                // to the failure callback.
                var success = false;
                Newtonsoft.Json.Linq.JObject jData = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    // The "as" cast yields null when the body is an array or a scalar, so that
                    // reply also counts as failure.
                    jData = JsonConvert.DeserializeObject(hr.Html) as Newtonsoft.Json.Linq.JObject;
                    if (jData != null)
                    {
                        var result = (EnumErrorCode)CheckData.Check_Int(jData["result"]);
                        if (result == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                // success and jData are both set before this lambda is built, and the callback
                // reads them.
                this.parentForm.InvokeOnUiThreadIfRequired(() => //因为invoke方式使用的是异步（无论是否跨线程，使用了chrome浏览器有异步）,这段代码应该写在后面
                 {
                     if (success)
                     {
                         // Example: callback "cb" with data {"a":1} runs the script
                         // cb({success:true,data:{"a":1}}).
                         this.parentForm.ExecuteJavascript(callback + "({success:true,data:" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "})");
                     }
                     else
                     {
                         // The failure title comes from resource String52 and is placed inside a
                         // single-quoted script string.
                         this.parentForm.ExecuteJavascript(callback + "({success:false,title:'" + LandaTix.Res.Setting.String52 + "'})");
                     }
                 });

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取设置异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public void SaveSettings(string json, string callback)
        { 
            try
            {
                // Same request, check and callback flow as GetSettings, but against the
                // SaveSettings endpoint.
                string httpUrl = Config.ServerURL + "/api/Users/SaveSettings";
                HttpResult hr = HttpModule.HttpPost_WithAuth(httpUrl, JsonConvert.DeserializeObject(json));
                bool success = false;
                Newtonsoft.Json.Linq.JObject jData = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as Newtonsoft.Json.Linq.JObject;
                    if (jData != null)
                    {
                        EnumErrorCode result = (EnumErrorCode)CheckData.Check_Int(jData["result"]);
                        if (result == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(() => //因为invoke方式使用的是异步（无论是否跨线程，使用了chrome浏览器有异步）,这段代码应该写在后面
                 {
                     if (success)
                     {
                         // The saved settings returned in "data" are passed back to the page
                         // unchanged.
                         this.parentForm.ExecuteJavascript(callback + "({success:true,data:" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + "})");

                     }
                     else
                     {
                         this.parentForm.ExecuteJavascript(callback + "({success:false,title:'" + LandaTix.Res.Setting.String52 + "'})");

                     }
                 });


            }
            catch (Exception ex)
            {
                LogHelper.Log("保存设置异常：" + ex.ToString());
            }

        }
    }

}
