/*
 * Collects client settings and app information and hands each result to page script through the
 * shared callback, marshalled onto the form's UI thread. GetSettingData builds one JSON object
 * from Config values, the cached role entry, permission strings and cached group, operator and
 * function lists, then calls "doSetContent". GetAppInfo posts an authenticated request to the
 * server's getAppInfo route and forwards the parsed reply to "doGetAppInfo". Both methods catch
 * and log every exception instead of throwing.
 */
using System;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CefSharp.WinForms.Internals;

using LandaTix.Forms;
using LandaTix.Code.Models;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 取得配置的數據
        /// </summary>
        private void GetSettingData()
        {
            try
            {
                // These key names are what the page receives in doSetContent, so renaming one
                // changes what the script sees.
                JObject data = new JObject();
                data.Add("appTitle", Res.Editon.AppTitle);
                data.Add("accountid", Convert.ToInt32(Config.AccountID));
                data.Add("appVersion", Config.AppVersion);
                data.Add("version", Res.Editon.Version);
                data.Add("apiurl", Config.APIURL);
                data.Add("serverurl", Config.ServerURL);
                data.Add("weburl", Config.WebURL);
                data.Add("operatorid", Convert.ToInt32(Config.OperatorID));
                data.Add("operatorInfo", JToken.FromObject(Config.OperatorInfo));
                data.Add("avatar", Config.FaceURL);
                data.Add("staticFileHost", Config.StaticFileHost);
                data.Add("domain", CheckData.GetDomain(Config.ServerURL, false));
                // If this lookup returns null, reading item.rolename below throws, the catch logs
                // it, and the page gets no settings.
                RoleItem item = SettingCacheManager.GetRoleItem(Config.RoleID);

                data.Add("rolename", item.rolename);
                data.Add("rolepermission", PermissionHelper.GetOperatorPermissionString(item.permission));
                data.Add("accountpermission", PermissionHelper.GetAccountPermissionString(Config.AccountPermission));
                data.Add("groupList", JToken.FromObject(SettingCacheManager.GetGroupList(null)));
                data.Add("operatorList", JToken.FromObject(SettingCacheManager.GetOperatorList(null)));
                data.Add("functionList", JToken.FromObject(SettingCacheManager.GetFunctionList()));

                // The callback is invoked on the UI thread, which InvokeOnUiThreadIfRequired
                // switches to only when needed.
                parentForm.InvokeOnUiThreadIfRequired(() => {
                    callback.ExecuteAsync("doSetContent", data, true);
                });
            }
            catch (Exception ex)
            {
                // On any failure nothing is sent, so the page keeps whatever content it had.
                LogHelper.Log("取得設定數據DoGetData錯誤:" + ex);
            }
        }

        /// <summary>
        /// 取得APP資訊
        /// </summary>
        private void GetAppInfo()
        {
            try
            {
                string url = Config.ServerURL + "operatorlogin/?route=getAppInfo";
                JObject jData = null;
                bool success = false;

                HttpResult result = HttpModule.HttpPost_WithAuth(url, null);
                // Only HTTP 200 is parsed; any other status leaves jData null.
                bool hasValue = (result.StatusCode == HttpStatusCode.OK);
                if (hasValue)
                {
                    // The "as" cast yields null when the body is a JSON array or scalar rather
                    // than an object.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                }
                else
                {
                    jData = null;
                    success = false;
                }

                if (jData != null)
                {
                    EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                    bool ret = code == EnumErrorCode.success;
                    if (ret)
                        success = true;
                }

                parentForm.InvokeOnUiThreadIfRequired(() => {
                    // jData is passed even when it is null or its errcode is not success, so the
                    // page script must handle both cases.
                    callback.ExecuteAsync("doGetAppInfo", jData);
                });
            }
            catch(Exception ex)
            {
                // A body that is not valid JSON throws in DeserializeObject and ends here, with no
                // callback made.
                LogHelper.Log("取得APP資訊錯誤:"+ex);
            }
        }

    }

}
