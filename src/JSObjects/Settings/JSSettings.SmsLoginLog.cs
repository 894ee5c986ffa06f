/*
 * Handlers that take a JSON string from the page, post it with authentication to the settings web
 * service, and answer by running JavaScript in the parent form. A call counts as successful only
 * when the HTTP status is OK and the reply object's status field equals the success code. The page
 * callback then runs on the form's UI thread, getting the reply's data on success or an alert
 * otherwise. Exceptions are caught and logged with the service path, and no callback is sent.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Forms;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置中心Js
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 加载短信
        /// </summary>
        public void GetSms(string json)
        {
            try
            {
                // If the input deserializes to null, the method returns without any callback to
                // the page.
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                if (jo == null)
                    return;
                string url = Config.ServerURL + "/SettingSvc.asmx/GetSms";
                // Page and size are kept in locals because they are written back into the reply
                // below.
                int page = CheckData.Check_Int(jo["page"]);
                int size = CheckData.Check_Int(jo["size"]);
                
                // Only page, size and type are forwarded, so any other fields in the input are
                // dropped.
                HttpResult r = HttpModule.HttpPost_WithAuth(url, new
                {
                    page = page,
                    size = size,
                    type = (string)CheckData.Check_String(jo["type"])
                });

                bool success;
                JObject jData = null;
                // Any non-OK HTTP status or a body that is not a JSON object is treated as
                // failure.
                if (r.StatusCode == HttpStatusCode.OK)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(r.Html) as JObject;
                    success = false;
                    if (jData != null)
                    {
                        // The status key is the name of the EnumAjaxResult.status member, and its
                        // integer value is cast to EnumErrorCode.
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[EnumAjaxResult.status.ToString()]);
                        success = code == EnumErrorCode.success;
                    }
                }
                else
                {
                    success = false;
                }

                // The success flag and the parsed reply are captured, so the lambda reads them
                // after the HTTP work finishes.
                parentForm.InvokeOnUiThreadIfRequired(new Action(()=>{
                    if (success)
                    {
                        // The page and size are echoed into the data object, so onGetSms receives
                        // them with the results.
                        jData["data"]["page"] = page;
                        jData["data"]["size"] = size;
                        parentForm.ExecuteJavascript("onGetSms(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                    }
                    else
                        parentForm.ExecuteJavascript(string.Concat("alert('", Res.Setting.String1, "')"));
                }));
            }
            catch (Exception ex)
            {
               LogHelper.Log("/SettingSvc.asmx/GetSms" + ex.ToString());
            }
        }
        /// <summary>
        /// 加载登陆日志
        /// </summary>
        public void GetLoginLog(string json)
        {
            try
            {
                string url = Config.ServerURL + "/SettingSvc.asmx/GetLoginLog";
                // Unlike GetSms, the whole input JSON is posted unchanged as the request body.
                HttpResult r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success;
                JObject jData = null;
                if (r.StatusCode == HttpStatusCode.OK)
                {
                    jData = Newtonsoft.Json.JsonConvert.DeserializeObject(r.Html) as JObject;
                    success = false;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[EnumAjaxResult.status.ToString()]);
                        success = code == EnumErrorCode.success;
                    }
                }
                else
                {
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (success)
                    {
                        parentForm.ExecuteJavascript("onGetLoginLog(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                    }
                    else
                        parentForm.ExecuteJavascript(string.Concat("alert('", Res.Setting.String1, "')"));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("/SettingSvc.asmx/GetLoginLog" + ex.ToString());
            }
        }
    }
}
