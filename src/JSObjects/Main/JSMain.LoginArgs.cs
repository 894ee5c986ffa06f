/*
 * Exposes login and local-setting operations to page JavaScript through CefSharp callbacks on the
 * partial JSMain class. Each method moves its work onto a thread-pool task and then marshals back
 * to parentForm's UI thread to run the JavaScript callback. login posts the page's parameters to
 * the server login URL and either returns the response's Data node or runs a page function with
 * Setting.String1. getLoginArgs and setLoginArgs read and write the test-login local setting, and
 * removeHistoryWorkOrders drops cached entries per id. Any exception is only logged, so the
 * callback is then never invoked.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Properties;
using LandaTix.Res;
using MiChatResources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// javascript Main 对象
    /// </summary>
    public partial class JSMain
    {
        public async void login(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + Resource.URL_Login;
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Any status other than 200 skips parsing, leaving code at error.
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    JObject jData = null;
                    // Starting at error means a failed request, or a body that is not a JSON
                    // object, takes the failure branch.
                    EnumErrorCode code = EnumErrorCode.error;

                    if (flag)
                    {
                        // The "as" cast yields null for an array or scalar body, e.g. "[1]", so
                        // code stays error.
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                    }

                    if (code == EnumErrorCode.success)
                    {
                        parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // Only the Data node is returned to the page, re-serialized without
                            // indentation.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["Data"], Formatting.None));
                        }));
                    }
                    else
                    {
                        // On failure the callback is never invoked; instead a page function is
                        // called with Setting.String1 JSON-encoded as its single argument, so
                        // quotes in it are escaped.
                        parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            ((FMain)parentForm).ExecuteJavascript(Resource.Function_MainShowLoginMessageBox + "(" + JsonConvert.SerializeObject(Setting.String1) + ");");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[JSMain.cs][login][error] " + ex.ToString());
                }
            });
        }

        public async void getLoginArgs(IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The cast throws if the stored value is not a string; a null value is
                    // serialized as "null".
                    string col = (string)Config.GetLocalSettingValue(Resource.LocalSetting_TestLogin);
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(col, Formatting.None));
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[JSMain.cs][getLoginArgs][error] " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 设置本页的登录测试账号
        /// </summary>
        public async void setLoginArgs(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    Config.UpdateLocalSetting(Resource.LocalSetting_TestLogin, param, Config.OperatorID);
                    // Settings.Default.Save writes the application's user-scoped settings to disk.
                    LandaTix.Properties.Settings.Default.Save();
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // The callback carries no value and only signals completion.
                        callback.ExecuteAsync();
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[JSMain.cs][getLoginArgs][error] " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 按照工单Id缓存的对话记录
        /// </summary>
        public async void removeHistoryWorkOrders(string param, IJavascriptCallback callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    // param is a comma-separated id list, e.g. "12,15" yields "12" and "15"; each
                    // piece is passed both as text and through Check_Int.
                    string[] msgIds = CheckData.Check_String(param).Split(',');
                    foreach (string workorderid in msgIds)
                        WorkOrderCacheManager.RemoveHistoryWorkOrders(workorderid, CheckData.Check_Int(workorderid));

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        callback.ExecuteAsync();
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("[JSMain.cs][removeHistoryWorkOrders][error] " + ex.ToString());
                }
            });
        }
    }
}
