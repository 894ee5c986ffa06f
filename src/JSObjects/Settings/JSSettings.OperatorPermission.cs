/*
 * Two methods, each called with an argument from page script, hand their work to a background
 * thread through FThreadObj.Start, call the server over HTTP, read the JSON reply and answer the
 * page by running script on the UI thread through parentForm. GetOperatorPermission turns one
 * role's permission number into a string with PermissionHelper. GetSystemSettings sends back the
 * server's data together with the cached role list. Any exception is logged, and then no script
 * runs.
 */
using CefSharp.WinForms.Internals;
using System;
using System.Collections.Generic;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Enums;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void GetOperatorPermission(string id)
        {
            FThreadObj.Start(() =>
            {
                try
                {
                    // Starting at 0 means a non-OK status, a body that is not a JSON object, a
                    // non-success code or a null RoleItem all still send the page the string for
                    // permission 0.
                    long permission = 0;
                    string url = Config.ServerURL + IniLanguage.Get(115680);

                    // The anonymous object carries a single property named id.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, new { id });
                    EnumErrorCode code = EnumErrorCode.success;

                    bool IsChecked = false;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        JObject jData = null;
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[IniLanguage.Get(11262)]);
                            // Only a success code leads on to reading the role item.
                            IsChecked = code == EnumErrorCode.success;
                            if (IsChecked)
                            {
                                // If that field is absent, the indexer yields null, ToString
                                // throws, and the catch block logs it instead of answering the
                                // page.
                                RoleItem info = JsonConvert.DeserializeObject<RoleItem>(jData[IniLanguage.Get(11286)].ToString());
                                if (info != null)
                                {
                                    permission = info.permission;
                                }
                            }
                        }
                    }

                    string permissionstr = PermissionHelper.GetOperatorPermissionString(permission);

                    // ExecuteJavascript is called on the UI thread, so the call is marshalled
                    // there from the worker thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        parentForm.ExecuteJavascript(IniLanguage.Get(115804) + permissionstr + IniLanguage.Get(19316));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(IniLanguage.Get(115742) + ex.ToString());
                }
            });
        }

        public void GetSystemSettings(string param)
        {
            FThreadObj.Start(() =>
            {
                try
                {
                    // The parameter must parse as a JSON array, and the resulting list goes to the
                    // other GetSystemSettings overload.
                    HttpResult result = GetSystemSettings(JsonConvert.DeserializeObject<List<object>>(param));

                    // The code stays success when the status is not OK or the body is not an
                    // object, so the page then gets the success script with null data.
                    EnumErrorCode code = EnumErrorCode.success;

                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[IniLanguage.Get(11262)]);
                        }
                    }

                    JObject obj = new JObject();
                    obj.Add(IniLanguage.Get(104744), jData != null ? jData[IniLanguage.Get(11286)] : null);
                    List<RoleItem> roles = SettingCacheManager.GetRoleList(null);
                    // An empty or null role list is sent as null.
                    obj.Add(IniLanguage.Get(55100), roles == null || roles.Count == 0 ? null : JToken.FromObject(roles));

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(IniLanguage.Get(115914) + JsonConvert.SerializeObject(obj, Formatting.None) + IniLanguage.Get(9840));
                        }
                        else
                        {
                            // The failure script carries a resource string in place of data.
                            parentForm.ExecuteJavascript(IniLanguage.Get(102950) + LandaTix.Res.Setting.String1 + IniLanguage.Get(19316));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(IniLanguage.Get(115860) + ex.ToString());
                }
            });
        }
    }
}
