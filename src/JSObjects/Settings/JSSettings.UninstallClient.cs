/*
 * Sends four page-side settings actions to the server. Each method parses the page's JSON
 * argument, posts it with authentication to an endpoint under Config.ServerURL, and reads an
 * integer result code from the reply under the Lang.str11262 key. A non-OK HTTP status or an
 * unparsed reply leaves the outcome as error. Results reach the page either through the CefSharp
 * callback or through script injected with parentForm.ExecuteJavascript, usually marshaled with
 * InvokeOnUiThreadIfRequired. Exceptions are logged and not rethrown.
 */
using CefSharp.WinForms.Internals;
using Microsoft.Win32;
using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取用户设置信息
        /// </summary>
        /// <param name="param">{}</param>
        /// <param name="callback"></param>
        public void user_settings_get(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "userSettings/get";
                // JObject.Parse throws on a malformed param, which lands in the catch block, so
                // the page still gets the error callback at the end.
                HttpResult res = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    JObject jobj = (JObject)JObject.Parse(res.Html);
                    if (jobj != null)
                    {
                        // Only the success value goes on; any other code falls through to the
                        // error callback below.
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jobj[Lang.str11262]);
                        if (EnumErrorCode.success == code)
                        {
                            this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                            {
                                // The callback gets two arguments: the settings string read under
                                // Lang.str106426 and the numeric code.
                                callback.ExecuteAsync(new object[] { CheckData.Check_String(jobj[Lang.str106426]), (int)code });
                            }));
                            // Returning here keeps the error callback below from also firing after
                            // a success.
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Lang.str101292 + ex.ToString());
            }
            // Reached on a non-OK status, a non-success code or any exception; unlike the success
            // path, this call is not marshaled to the UI thread.
            callback.ExecuteAsync(new object[] { string.Empty, (int)EnumErrorCode.error });
        }

        /// <summary>
        /// 保存用户设置信息
        /// </summary>
        public void user_settings_save(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "userSettings/save";
                HttpResult res = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // These defaults stay error and null unless a 200 reply parses, and that choice
                // picks the branch below.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(res.Html);
                    if (null != jData)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.str11262]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    if (EnumErrorCode.success == code)
                    {
                        // Success is signalled by calling the callback with no arguments.
                        callback.ExecuteAsync(new object[] { });
                    }
                    else if (null != jData)
                    {
                        // SerializeObject turns the joined text into a quoted, escaped JSON
                        // string, so quotes in the server message cannot break the generated
                        // showMessageDialog call.
                        this.parentForm.ExecuteJavascript("showMessageDialog(" + JsonConvert.SerializeObject(Lang.str143084 + jData[Lang.str11286].ToString()) + ", '" + Lang.str20472 + "')");
                    }
                    else
                    {
                        // Reached when no reply object was parsed, for example after a non-OK
                        // status.
                        this.parentForm.ExecuteJavascript("showMessageDialog('" + Lang.str106026 + Lang.str20472 + "', '" + Lang.str20472 + "')");
                    }
                }));
            }
            catch (Exception ex)
            {
                // An exception thrown before the UI dispatch leaves the page with neither a
                // callback nor a dialog.
                LogHelper.Log(Lang.str143084 + ex.ToString());
            }
        }

        /// <summary>
        /// 卸载客户端
        /// </summary>
        public void uninstall_client(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "settings/isSetSecretPwd";
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                // The callback parameter is never used here; the outcome reaches the page only
                // through injected script.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(hr.Html);
                    if (null != jData)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.str11262]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Formatting.None writes the reply's Lang.str11286 value on one line,
                        // placed between the two Lang script fragments.
                        this.parentForm.ExecuteJavascript(Lang.str146106 + JsonConvert.SerializeObject(jData[Lang.str11286], Formatting.None) + Lang.str9840);
                    }
                    else
                    {
                        // Also taken on HTTP failure, because the code is still error then.
                        this.parentForm.ExecuteJavascript(Lang.str102950 + Setting.String1 + Lang.str19316);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Lang.str146034 + ex.ToString());
            }
        }

        /// <summary>
        /// 检查密码
        /// </summary>
        public void Settings_CheckPwd(string param, CefSharp.IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "settings/checkPwd";
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(hr.Html);
                    if (null != jData)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.str11262]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                {
                    if (code == EnumErrorCode.success)
                    {
                        // A passing check calls the callback with no arguments; otherwise a script
                        // built with Setting.String3 runs, and the callback is never invoked.
                        callback.ExecuteAsync(new object[] { });
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Lang.str102950 + Setting.String3 + Lang.str19316);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Logged with the same Lang prefix that the save method uses.
                LogHelper.Log(Lang.str143084 + ex.ToString());
            }
        }
    }
}
