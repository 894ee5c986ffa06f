/*
 * Relays personal settings between the embedded web page and the server. Each method posts the
 * page's JSON to a server endpoint with authentication. A reply counts as success only when the
 * status is 200 OK, the body parses to a JSON object and its code field equals success. Results
 * are then sent back as JavaScript run in parentForm on the UI thread. Saving reports to the page
 * only on failure, while loading passes the reply's Data to a callback the page names, and
 * exceptions are only logged, so the page then gets no callback.
 */
using System;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using LandaTix.Code.Common;
using LandaTix.Code.Controls;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        #region 保存个人设置Json数据到服务器

        /// <summary>
        /// 保存个人设置Json数据到服务器
        /// </summary>
        /// <param name="param"></param>
        public void SaveSettingsUserConfigToServer(string param)
        {
            try
            {
                string url = (string)(Config.ServerURL + "/PCChat/SaveSettingsUserConfigToServer");
                // The param string is parsed into a JSON object graph before posting, so malformed
                // JSON throws here and ends in the catch block below.
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                JObject jData = null;
                if (html.StatusCode == HttpStatusCode.OK)
                {
                    // The as cast leaves jData null when the body is a JSON array or scalar, and
                    // that case is then treated as failure.
                    jData = JsonConvert.DeserializeObject(html.Html) as JObject;
                }
                else
                {
                    jData = null;
                }
                EnumErrorCode code;
                if (jData != null)
                {
                    // The name of the code field is taken from the description of
                    // CommonEnum.Code.Code rather than written inline.
                    code = (EnumErrorCode)CheckData.Check_Int(jData[(string)CommonEnum.Code.Get_EnumDescription((int)CommonEnum.Code.Code)]);
                    if (EnumErrorCode.success == code)
                    {
                    }
                    else
                    {
                        // Any code other than success is folded into error, since only the
                        // success/error distinction is used afterwards.
                        code = EnumErrorCode.error;
                    }
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (EnumErrorCode.success == code)
                    {
                    }
                    else
                    {
                        // Success is silent; only failure calls the page's shared callback with
                        // the action name, '0' and a localized message.
                        parentForm.ExecuteJavascript(Res.WebString.JSCallBack + "('SaveSettingsUserConfigToServer','0','" + Res.Setting.String52 + "');");//保存个人设置Json数据到服务器！
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.WebLog.Exception_Load + ex.ToString());
            }
        }


        #endregion


        #region 获取个人设置Json数据从服务器

        /// <summary>
        /// 获取个人设置Json数据从服务器
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback">回调方法名(带参数，返回的参数已JSON格式包裹)</param>
        public void GetSettingsUserConfigToServer(string json, string callback)
        {
            try
            {
                string url = (string)(Config.ServerURL + "/PCChat/GetSettingsUserConfigToServer");
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jData = null;
                if (html.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(html.Html) as JObject;
                }
                else
                {
                    jData = null;
                }
                bool success;
                if (jData != null)
                {
                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[(string)CommonEnum.Code.Get_EnumDescription((int)CommonEnum.Code.Code)]);
                    if (EnumErrorCode.success == code)
                    {
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Data is serialized to compact JSON, then wrapped as a single-quoted
                        // JavaScript string with HTML-sensitive characters escaped, so the
                        // callback receives text to parse: Data {"a":1} arrives as a string that
                        // decodes to {"a":1}. A missing Data field is sent as the text null.
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["Data"], Formatting.None), '\'', StringEscapeHandling.EscapeHtml) + ");");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(Res.WebString.JSCallBack + "('GetSettingsUserConfigToServer','0','" + Res.Setting.String52 + "');");//获取个人设置Json数据从服务器！
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.WebLog.Exception_Load + ex.ToString());
            }
        }

        #endregion

    }
}
