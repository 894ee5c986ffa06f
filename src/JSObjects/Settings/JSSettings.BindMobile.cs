/*
 * Exposes settings actions to the embedded browser page: checking the verification-code mode,
 * logging out from an alert, and binding or unbinding a phone number. The bind and unbind methods
 * send an authenticated POST on a worker thread and read errorCode from the JSON reply. They then
 * switch to the UI thread and either call a page success function or show an alert with a resource
 * message. Results mostly reach the page by running script through parentForm. Exceptions in
 * logout, bind and unbind are logged and not rethrown.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Bussiness;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Tools;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// SettingsPhone
    /// </summary>
    public partial class JSSettings
    {

        #region 检查获取验证码模式
        public void SetCheckMobileModel(string param, CefSharp.IJavascriptCallback callback)
        {
            var isValid = false;
            JObject jData = new JObject();

            if (isValid)
            {
                jData["Status"] = 0;
                jData["Description"] = "success";

                EnumErrorCode code = EnumErrorCode.success;
                // The description goes through Check_String, and the enum is cast to int for the
                // callback, which runs from the UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() => callback.ExecuteAsync(CheckData.Check_String(jData["Description"]), (int)code));
            }
            else
            {
                jData["Status"] = 1;
                jData["Description"] = LandaTix.Res.Setting.String9;

                // Joins script fragments from the Method helpers with an argument list of an empty
                // string, the serialized jData (Status 1 plus the resource description) and a
                // quoted resource string, then runs it in the page.
                parentForm.ExecuteJavascript(Method.Click("doc-alert-ok-btn") + Method.JSON("showAlertDialog") + Method.OpenParam("''," + JsonConvert.SerializeObject(jData) + "," + Method.Quotes(LandaTix.Res.Setting.String14)));
            }

        }
        #endregion

        #region 警告框退出登录
        public void SetAlertLogout(string param)
        {
            if (true)
            {
                try
                {
                    LandaTix.Code.Bussiness.Account account = new Account();
                    // The device is unbound before any script runs, so if UnBindDevice throws, the
                    // catch only logs and the page gets no alert.
                    account.UnBindDevice();//取消绑定设备 2015.9.12 

                    var msgRemindFrame = parentForm.GetCurrentBrowser();
                    // The script runs only when a current browser exists; otherwise the logout
                    // completes with nothing shown.
                    if (msgRemindFrame != null)
                    {
                        msgRemindFrame.ExecuteScriptAsync(Method.Click("doc-alert-ok-btn") + Method.JSON("showAlertDialog") + Method.OpenParam("''," + "1" + ",''"));
                    }
                }
                catch (Exception ex) { LogHelper.Log(Method.Quotes("SetAlertLogout System exception:") + ex.ToString()); }
            }
        }
        #endregion


        #region 绑定新的手机号码
        /// <summary>
        /// Because this is async void, the caller cannot await it or see its errors, so everything
        /// inside Task.Run is wrapped in try/catch.
        /// </summary>
        public async void SetBindMobile(string bindMobileAPI, string param, CefSharp.IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Starts as error, so a non-OK status or a reply that is not a JSON object
                    // leads to the failure alert.
                    EnumErrorCode code = EnumErrorCode.error;

                    var bindMobileUrl = Config.ServerURL + "/bindMobilePhone2.action";//绑定新的手机号码

                    // The param string is parsed from JSON text into the POST body; malformed JSON
                    // throws here and is only logged.
                    var result = HttpModule.HttpPost_WithAuth(bindMobileUrl, Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        //提取其中的KEY
                        var resultValue = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (resultValue != null)
                        {
                            // A missing or non-numeric errorCode goes through Check_Int before the
                            // cast to the enum.
                            code = (EnumErrorCode)CheckData.Check_Int(resultValue["errorCode"]);
                        }
                    }

                    // The page script must run on the UI thread, so the branch on code is
                    // marshalled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("bindMobileSuccess()");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showAlertDialog('','" + LandaTix.Res.Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SetBindMobile System exception:" + ex.ToString());
                }
            });
        }
        #endregion


        #region 解绑手机号码
        /// <summary>
        /// Follows the same flow as SetBindMobile, but uses removeMobilePhone.action, calls
        /// removeMobileSuccess on success and shows String5 on failure.
        /// </summary>
        public async void SetRemoveMobile(string remvMobileAPI, string param, CefSharp.IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    EnumErrorCode code = EnumErrorCode.error;

                    var removeMobileUrl = Config.ServerURL + "/removeMobilePhone.action";//移出已绑定的手机号码 

                    var result = HttpModule.HttpPost_WithAuth(removeMobileUrl, Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        //提取其中的KEY
                        var resultValue = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                        if (resultValue != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(resultValue["errorCode"]);
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("removeMobileSuccess()");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showAlertDialog('','" + LandaTix.Res.Setting.String5 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // As in binding, an exception leaves the page without any success call or
                    // alert.
                    LogHelper.Log("SetRemoveMobile System exception:" + ex.ToString());
                }
            });
        }
        #endregion
    }
}
