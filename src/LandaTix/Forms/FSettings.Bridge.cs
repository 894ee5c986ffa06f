/*
 * Connects the settings page to the server and to the form. Page requests arrive as JSON text and
 * are posted with authentication to Config.ServerURL plus an endpoint. The reply's code field then
 * decides whether and how the page is answered. Answers reach the page either as script text
 * calling a named page function, or through an IJavascriptCallback the page passed in. Role
 * changes also rewrite SettingCacheManager's role cache so it matches the server before the page's
 * role list is refreshed. Network calls are wrapped so an exception is logged instead of reaching
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    /// <summary>
    /// What the settings page's bridge (JSSettings) asks of its window.
    /// </summary>
    public partial class FSettings
    {
        /// <summary>
        /// 打开着的设置窗口
        /// </summary>
        internal static FSettings Instance
        {
            // Returns the first FSettings among the application's open forms, or null when none is
            // open, so callers must check before using it.
            get { return Application.OpenForms.OfType<FSettings>().FirstOrDefault(); }
        }

        // 签名修改的提示
        internal string String84 { get { return Res.Setting.String84b; } }
        internal string String87 { get { return Res.Setting.String87; } }

        // 聊天文字颜色
        internal static string ChatFontColor;

        // 选中的文件 (the file the page's upload reads)
        internal string sFilePath;

        /// <summary>
        /// 回调页面: the page's callback given the text.
        /// </summary>
        internal void ExecuteJavascript(IJavascriptCallback callback, string json)
        {
            // ExecuteAsync returns a task that is not awaited, so this returns before the page
            // runs the callback and a script error is not seen here; the text reaches the page as
            // a string, not parsed.
            callback.ExecuteAsync(json);
        }

        /// <summary>
        /// 当前页面的浏览器
        /// </summary>
        internal ChromiumWebBrowser GetCurrentBrowser()
        {
            return webBrowser;
        }

        /// <summary>
        /// 角色权限: the role's JSON goes to the role endpoints; the cached roles follow the reply and the page's role list is told.
        /// </summary>
        internal void rolepermissionAdd(string param)
        {
            RoleRequest("/api/Common/RoleType_Reg", param);
        }

        internal void rolepermissionEdit(string param)
        {
            RoleRequest("/api/Common/RoleType_Update", param);
        }

        internal void rolepermissionDel(string param)
        {
            RoleRequest("/api/Common/RoleType_Del", param);
        }

        /// <summary>
        /// 加载角色权限: the cached role of that id to the page.
        /// </summary>
        internal void rolepermissionGetRoleCts(string id)
        {
            // The id arrives as text from the page and is converted with Check_Int before the
            // cache lookup.
            RoleItem role = SettingCacheManager.GetRoleItem(CheckData.Check_Int(id));
            // The role is serialized inline as the argument of rolesSettings.GetRoles, the same
            // page function RoleRequest calls after a change.
            ExecuteJavascript("rolesSettings.GetRoles(" + JsonConvert.SerializeObject(role) + ")");
        }

        private void RoleRequest(string path, string param)
        {
            try
            {
                // param is parsed before posting so it is sent as structured JSON; malformed text
                // throws here and is only logged.
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, JsonConvert.DeserializeObject(param));
                JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                // A reply that is not a JSON object, or whose code is not 0, counts as failure:
                // the page shows an alert and neither the cache nor the role list changes.
                if (jData == null || CheckData.Check_Int(jData["code"]) != 0)
                {
                    // The text is serialized with JsonConvert so quotes or line breaks in it
                    // become a valid JavaScript string literal.
                    ExecuteJavascript("alert(" + JsonConvert.SerializeObject(Res.Setting.String52) + ")");
                    return;
                }
                // The reply's data is taken as the full current role list, not just the changed
                // role.
                List<RoleItem> roles = jData["data"].ToObject<List<RoleItem>>();
                // Cached roles whose id is absent from the reply are dropped; with cache ids 1,2
                // and reply ids 1,3, role 2 is removed here.
                foreach (RoleItem role in SettingCacheManager.GetRoleList().Where(r => !roles.Any(n => n.id == r.id)))
                    SettingCacheManager.RemoveRoleItem(role.id);
                foreach (RoleItem role in roles)
                {
                    // Removing before adding lets the server's copy replace any cached one; in the
                    // example, role 1 is replaced and role 3 added.
                    SettingCacheManager.RemoveRoleItem(role.id);
                    SettingCacheManager.AddRoleItem(role);
                }
                // The page gets the raw data array in compact form, so it shows exactly what the
                // server returned rather than the cache.
                ExecuteJavascript("rolesSettings.GetRoles(" + jData["data"].ToString(Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSettings.RoleRequest:" + ex.ToString());
            }
        }

        /// <summary>
        /// 安全中心已加载: the page's setting names read for this operator, the values handed to the page.
        /// </summary>
        internal void securityReady(string param)
        {
            try
            {
                // The reply is only forwarded on code 0; on failure or an exception the page
                // receives no call at all.
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/cmdSysSettings/getSystemSettingsByOp", JsonConvert.DeserializeObject(param));
                JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                if (jData != null && CheckData.Check_Int(jData["code"]) == 0)
                    ExecuteJavascript("securityReady(" + jData["data"].ToString(Formatting.None) + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSettings.securityReady:" + ex.ToString());
            }
        }

        /// <summary>
        /// 上传图片: the chosen image uploaded, the stored file handed to the callback.
        /// </summary>
        internal void uploadImage(IJavascriptCallback callback, int istmp, int thumb)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Res.Setting.String17 })
            {
                // Cancelling the dialog ends the call without touching the callback.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                string file = dialog.FileName;
                // The upload runs on a pool thread so the window stays responsive, and the
                // callback is invoked directly from that thread.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/upload?istmp=" + istmp + "&thumb=" + thumb, new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
                        JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        // The callback gets the code, -1 when the reply is not a JSON object, and
                        // the info token as compact JSON or null; if the upload throws, the
                        // callback is never called.
                        callback.ExecuteAsync(jData == null ? -1 : CheckData.Check_Int(jData["code"]), jData?["info"]?.ToString(Formatting.None));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log("FSettings.uploadImage:" + ex.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// 保存设置参数: the page's list saved; the callback gets the list back with the server's code.
        /// </summary>
        internal void saveSettingsWithCallback(IJavascriptCallback callback, string jsarray)
        {
            // The text is parsed as a JSON array here, before SaveWithCallback's try, so malformed
            // input throws to the caller instead of being logged.
            SaveWithCallback(callback, "/cmdSysSettings/saveSettings", jsarray, JsonConvert.DeserializeObject<List<object>>(jsarray));
        }

        internal void saveSettingWithCallback(IJavascriptCallback callback, string json)
        {
            // Same flow with a single JSON object as the body.
            SaveWithCallback(callback, "/cmdSysSettings/saveSetting", json, JsonConvert.DeserializeObject(json));
        }

        private void SaveWithCallback(IJavascriptCallback callback, string path, string json, object body)
        {
            try
            {
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, body);
                JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                // The callback receives the page's original text with the code, -1 meaning a
                // non-object reply, so the page can match the result to what it sent.
                callback.ExecuteAsync(json, jData == null ? -1 : CheckData.Check_Int(jData["code"]));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSettings.SaveWithCallback:" + ex.ToString());
            }
        }
    }
}
