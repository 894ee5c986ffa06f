using System;
using System.Collections.Generic;
using System.IO;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 辅助页面的浏览器: the main page's browser, which also runs the assist scripts.
        /// </summary>
        internal ChromiumWebBrowser assitCefBrowser { get { return webBrowser; } }

        /// <summary>
        /// 主页面的浏览器
        /// </summary>
        internal ChromiumWebBrowser mainCefBrowser { get { return webBrowser; } }

        /// <summary>
        /// 个人设置已保存: the page is told the outcome.
        /// </summary>
        public void ApplyPersonalSettings(Dictionary<string, string> dic, bool success)
        {
            LoadTip(success ? "保存成功" : "保存失败");
        }

        /// <summary>
        /// 个人设置已更新: the page gets the outcome and the current settings ("dest").
        /// </summary>
        public void OnPersonalSettingsUpdated(bool success, string res)
        {
            ExecuteJavascript("miconn.callfun('updatePersonalSettings'," + JsonConvert.SerializeObject(success) + "," + res + ");");
        }

        /// <summary>
        /// 代理设置已保存
        /// </summary>
        public void OnProxySettingSaved(bool success)
        {
            LoadTip(success ? "保存成功" : "保存失败");
        }

        /// <summary>
        /// 截屏快捷键已保存: the hotkey is registered again from the saved setting.
        /// </summary>
        public void RefreshScreenShotHotKey(bool success)
        {
            if (success)
                HotKeyScreenShot_Reg(false);
            LoadTip(success ? "保存成功" : "保存失败");
        }

        /// <summary>
        /// 已登录的企业: the account this client is logged in to, none before login.
        /// </summary>
        public List<int> GetLoginCpts()
        {
            List<int> list = new List<int>();
            if (Config.AccountID > 0 && !string.IsNullOrEmpty(Config.SID))
                list.Add(Config.AccountID);
            return list;
        }

        /// <summary>
        /// 等待提示
        /// </summary>
        public void ShowWaitting(string text)
        {
            this.InvokeOnUiThreadIfRequired(() => LoadTip(text));
        }

        public void HiddenWaitting()
        {
            this.InvokeOnUiThreadIfRequired(() => LoadTip(string.Empty));
        }

        /// <summary>
        /// 上传数据: posts the bytes as a multipart file (named fileName) with the fields of param,
        /// and hands the reply text to callback.
        /// </summary>
        public void UploadData(string url, string filePath, byte[] data, string fileName, object param, Action<object> callback)
        {
            try
            {
                string file = filePath;
                if (string.IsNullOrEmpty(file))
                {
                    file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + fileName);
                    File.WriteAllBytes(file, data);
                }
                List<FormItem> form = new List<FormItem>();
                if (param != null)
                {
                    foreach (var p in JObject.FromObject(param).Properties())
                        form.Add(new FormItem() { Key = p.Name, Value = CheckData.Check_String(p.Value) });
                }
                form.Add(new FormItem() { Key = "file", Value = file, IsFile = true });
                HttpResult result = HttpModule.HttpFormPost_WithAuth(url, form);
                if (result.StatusCode == System.Net.HttpStatusCode.OK && callback != null)
                    callback(result.Html);
            }
            catch (Exception ex)
            {
                LogHelper.Log("UploadData:" + ex.ToString());
            }
        }
    }
}
