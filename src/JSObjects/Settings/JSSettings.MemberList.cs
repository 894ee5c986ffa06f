/*
 * Bridges page scripts to the server for listing and updating members. Each method takes a JSON
 * string and the name of a script callback, posts that JSON with authentication on a background
 * task, and checks both the HTTP status and the errorCode field of the reply. On success the
 * reply's data object is serialized and passed to the callback on the UI thread of parentForm;
 * otherwise the page's error dialog is shown. Exceptions are only logged, so the page then gets
 * neither a callback nor a dialog.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 配置信息
    /// </summary>
    public partial class JSSettings
    {

        /// <summary>
        /// 获取成员列表
        /// </summary>
        public void GetUsers(string json, string callback)
        {
            // The request runs on a pool thread, so GetUsers returns before any result is known
            // and the page learns the outcome only through the script it is sent later.
            Task.Run(() =>
            {
                try
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(json);
                    // A JSON null literal deserializes to null, and the method then returns with
                    // no callback and no error dialog.
                    if (data == null)
                        return;
                    // Page and size are read only to be echoed back; the request body sent below
                    // is the original json parsed again, so the server receives them unchanged.
                    int page = CheckData.Check_Int(data["page"]);
                    int size = CheckData.Check_Int(data["size"]);
                    bool success = false;
                    JObject jData = null;
                    //据服务器获取数据
                    HttpResult result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}{Strings.Web_GetUsers_WithAuth}", JsonConvert.DeserializeObject(json));
                    // Success needs three things at once: HTTP 200, a body that parses to a JSON
                    // object, and an errorCode equal to success.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            bool suc = errorCode == EnumErrorCode.success;
                            if (suc)
                            {
                                success = true;
                            }
                        }
                    }
                    if (success)
                    {
                        parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // The values are written into the reply's data object, adding or
                            // overwriting keys; a request of page 2 and size 20 gives the callback
                            // data carrying page 2 and size 20.
                            jData["data"]["page"] = page;
                            jData["data"]["size"] = size;
                            // The callback name is placed into the script text as given, so it
                            // must be a function reference valid in the page.
                            parentForm.ExecuteJavascript($"{callback}({JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None)})");
                        }));
                    }
                    else
                    {
                        parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // Web_ERROR carries its own quotes; the message is quoted here.
                            parentForm.ExecuteJavascript($"MI.Func.errMsg_Dialog({Strings.Web_ERROR},{JsonConvert.SerializeObject(Setting.String1)},0);");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Only the log records the failure; nothing is sent to the page.
                    LogHelper.Log(Strings.Common_NetworkException + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 提交用户信息
        /// </summary>
        /// <param name="json">用户信息</param>
        public void UpdateUser(string json, string callback)
        {

            Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    // Same flow as GetUsers, but without reading or echoing page and size.
                    HttpResult result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}{Strings.Web_User_WithAuth}", JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }

                    }
                    if (success)
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // The callback receives the reply's data object exactly as the server
                            // sent it.
                            parentForm.ExecuteJavascript($"{callback}({JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None)})");
                        }));
                    }
                    else
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // The same error dialog as GetUsers is shown, with Setting.String52 as
                            // its message.
                            parentForm.ExecuteJavascript($"MI.Func.errMsg_Dialog({Strings.Web_ERROR},{JsonConvert.SerializeObject(Setting.String52)},0);");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Strings.Common_NetworkException + ex.ToString());
                }
            });

           
        }
    }
}
