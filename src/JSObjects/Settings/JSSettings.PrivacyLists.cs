/*
 * Two page-callable methods of JSSettings post the page's JSON to a server endpoint with
 * authentication, check the error code in the reply, and then, on the form's UI thread, run a
 * script in the settings form. On success the script carries part of the reply to the page's named
 * callback; on failure a fixed script is built around the Res.Setting.String52 text. The methods
 * differ only in their localized endpoint and failure-script keys.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置信息操作类
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取个人动态隐私权限被设置为指定用户不可见的用户
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetNotAllowUser(string json, string callback)
        {
            // An exception thrown before the UI step is only logged, so the page gets neither the
            // callback nor the failure script.
            try
            {
                // Both locals are set on every branch before the lambda captures them.
                bool success;
                JObject jData;
                // The endpoint is the server base URL plus the localized string for key 18648.
                string url = Config.ServerURL + GlobalContext.GetLang(18648);
                // The page's json is parsed and sent as the body; malformed json throws into the
                // catch.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)   //正常返回
                {
                    // A body that parses to a JSON array gives null through the as-cast, which the
                    // flag test turns into failure.
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    bool flag = jData != null;
                    // Check_Int turns the field keyed 18694 into an int; only
                    // EnumErrorCode.success counts.
                    if (flag && ((EnumErrorCode)CheckData.Check_Int(jData[GlobalContext.GetLang(18694)])) == EnumErrorCode.success)                        //返回数据正确
                    {
                        success = true;
                    }
                    else
                        success = false;
                }
                else
                {
                    // With jData null, the failure branch below never reads it.
                    jData = null;
                    success = false;
                }

                // ExecuteJavascript on the form is marshalled to its UI thread when called from
                // another thread.
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // The success script joins the callback name, the string for key 9778, the
                    // compact JSON of the reply field keyed 18676, and the string for key 9896.
                    if (success)
                    {
                        ((FSettings)parentForm).ExecuteJavascript(callback + GlobalContext.GetLang(9778) + JsonConvert.SerializeObject(jData[GlobalContext.GetLang(18676)], Formatting.None) + GlobalContext.GetLang(9896));
                    }
                    else
                    {
                        ((FSettings)parentForm).ExecuteJavascript(GlobalContext.GetLang(18714) + Res.Setting.String52 + GlobalContext.GetLang(19344));
                    }
                }));
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Log("JS obj method：【GetNotAllowUser】 Exception:" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取个人动态隐私权限被设置为仅自己可见的标签
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetBeSelfFlag(string json, string callback)
        {
            try
            {
                bool success;
                JObject jData;
                // Only this endpoint key (19634) and the failure-script keys differ from
                // GetNotAllowUser.
                string url = Config.ServerURL + GlobalContext.GetLang(19634);
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)   //正常返回
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    bool flag = jData != null;
                    if (flag && ((EnumErrorCode)CheckData.Check_Int(jData[GlobalContext.GetLang(18694)])) == EnumErrorCode.success)   //返回数据正确
                    {
                        success = true;
                    }
                    else
                        success = false;
                }
                else
                {
                    jData = null;
                    success = false;
                }
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // On failure the script wraps Res.Setting.String52 in the strings for keys
                    // 18750 and 19378.
                    if (success)
                        ((FSettings)parentForm).ExecuteJavascript(callback + GlobalContext.GetLang(9778) + JsonConvert.SerializeObject(jData[GlobalContext.GetLang(18676)], Formatting.None) + GlobalContext.GetLang(9896));

                    else
                        ((FSettings)parentForm).ExecuteJavascript(GlobalContext.GetLang(18750) + Res.Setting.String52 + GlobalContext.GetLang(19378));
                }));
            }
            catch (Exception ex)
            {
                //记录日志
                LogHelper.Log("JS obj method：【GetBeSelfFlag】 Exception:" + ex.ToString());
            }
        }
    }
}
