/*
 * Each method sends a JSON string to a server endpoint, reads a numeric result code from the reply
 * and reports the outcome to the settings page's JavaScript. The HTTP post runs on a new
 * background thread. The script call is then marshalled back to the UI thread through parentForm,
 * which must be an FSettings. BindWeiXin posts to the bind endpoint. LogoutMiChat and LogoutWeiXin
 * both post to the logout endpoint and differ only in how they report success. LogoutMiChat also
 * returns the main form to the login screen.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void LogoutMiChat(string param)
        {
            // The blocking post runs on its own thread so the UI stays responsive. The thread is
            // started but never joined, so the method returns before any result exists.
            new System.Threading.Thread(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + Res.Setting.URL_haved_login_out;
                    // The param string is parsed into a generic JSON object before sending. If it
                    // is malformed, this throws, the catch only logs it, and the page never gets a
                    // result call.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    // Code starts as error, so a non-200 status or a body that is not a JSON
                    // object is reported to the page as failure.
                    EnumErrorCode code = EnumErrorCode.error;
                    bool isLoginOutOK = (result.StatusCode == HttpStatusCode.OK);
                    if (isLoginOutOK)
                    {
                        Newtonsoft.Json.Linq.JObject jObj = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (jObj != null)
                        {
                            // The reply's numeric code field is cast straight to EnumErrorCode, so
                            // any value other than success is treated as a failure below.
                            code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
                        }
                    }
                    // ExecuteJavascript and the form lookup must run on the UI thread. The cast to
                    // FSettings throws if parentForm is another form type.
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        // On success, LogoutMiChatResult is called instead of BindOrLogoutResult.
                        // Failure uses the same String52 message as LogoutWeiXin.
                        if (code == EnumErrorCode.success)
                        {
                            ((FSettings)parentForm).ExecuteJavascript("viewModel.LogoutMiChatResult('OK');");
                            // 返回登录: the main form ends the session at the server and shows the login
                            System.Windows.Forms.Application.OpenForms.OfType<FMain>().FirstOrDefault()?.GotoLogon(true);
                        }
                        else
                        {
                            ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('Error','" + Res.Setting.String52 + "');");
                        }
                    });
                }
                catch (Exception ex)
                { LogHelper.Log("LogoutMiChat " + ex.ToString()); }
            }).Start();
        }

        public void BindWeiXin(string param)
        {
            new System.Threading.Thread(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + Res.Setting.URL_bind_weixin;
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    bool isOK = (result.StatusCode == HttpStatusCode.OK);
                    if (isOK)
                    {
                        Newtonsoft.Json.Linq.JObject jObj = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (jObj != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        // Binding has three outcomes: success, appid_group_hasdata with its own
                        // String51 message, and every other code, which gets String50.
                        if (code == EnumErrorCode.success)
                        {
                            ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('OK','" + Res.Setting.String49 + "');");
                        }
                        else if (code == EnumErrorCode.appid_group_hasdata)
                        { ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('Error','" + Res.Setting.String51 + "');"); }

                        else
                        { ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('Error','" + Res.Setting.String50 + "');"); }
                    });
                }
                catch (Exception ex)
                { LogHelper.Log("BindWeiXin " + ex.ToString()); }
            }).Start();
        }

        public void LogoutWeiXin(string param)
        {
            new System.Threading.Thread(delegate ()
            {
                try
                {
                    // This is the same endpoint as LogoutMiChat, but success here only shows
                    // String48 and leaves the session open.
                    string url = Config.ServerURL + Res.Setting.URL_haved_login_out;
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    bool isOK = (result.StatusCode == HttpStatusCode.OK);
                    if (isOK)
                    {
                        Newtonsoft.Json.Linq.JObject jObj = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (jObj != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
                        }
                    }
                    // Only success shows String48; any other code, including a failed request,
                    // shows String52.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('OK','" + Res.Setting.String48 +"');");
                        }
                        else
                        { ((FSettings)parentForm).ExecuteJavascript("BindOrLogoutResult('Error','" + Res.Setting.String52 + "');"); }
                    });
                }
                catch (Exception ex)
                { LogHelper.Log("LogoutWeiXin " + ex.ToString()); }
            }).Start();
        }
    }
}
