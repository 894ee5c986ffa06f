using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.ComObjects.Settings
{
    /// <summary>
    /// 公众号菜单 (the server's list of official accounts and their menus)
    /// </summary>
    public class FriendMenu
    {
        public string code { get; set; }
        public string name { get; set; }
        public JToken menus { get; set; }
    }

    public class WechatMenuData
    {
        public List<FriendMenu> data { get; set; }
    }

    public class WechatMenuTree
    {
        public WechatMenuData menuData { get; set; }
    }

    /// <summary>
    /// 当前的公众号用户
    /// </summary>
    public class WechatFriend
    {
        public string Server_CustomerCode { get; set; }
    }

    /// <summary>
    /// 素材消息缓存: kept in the local settings database (LocalSetting.db, which rests on the hidden
    /// key: where it does not open, the save is logged and the query is empty).
    /// </summary>
    public class MaterialMessageCache
    {
        public string Json { get; private set; }

        public MaterialMessageCache FromJSON(string json)
        {
            Json = json;
            return this;
        }

        public static bool SaveToSQLight(MaterialMessageCache cache, string key)
        {
            return new LocalSettingData().AddOrUpdateLocalSetting(new LocalSettingItem { name = key, value = cache.Json });
        }

        public static string QueryFromSQLight(string key)
        {
            Dictionary<string, string> settings = new LocalSettingData().GetLocalSetting();
            string value;
            return settings.TryGetValue(key, out value) ? value : string.Empty;
        }
    }

    /// <summary>
    /// 自定义菜单: the menu's buttons read from the page's JSON ({"button":[...]}).
    /// </summary>
    public class WechatCustomCache
    {
        public JArray button { get; set; }

        public WechatCustomCache FromJSON(string json, out bool ok)
        {
            WechatCustomCache cache = new WechatCustomCache();
            JObject obj = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json) as JObject;
            cache.button = obj?["button"] as JArray;
            ok = cache.button != null;
            return cache;
        }
    }

    /// <summary>
    /// 自定义菜单面板: holds the menu shown for the account.
    /// </summary>
    public class WechatCustomPanel : Panel
    {
        public void clean()
        {
            this.Tag = null;
        }

        public void setContent(WechatMenuTree tree, WechatCustomCache cache, string code)
        {
            this.Tag = new JObject { ["code"] = code, ["button"] = cache.button };
        }
    }

    public delegate void WaitFormDoEventsCallback(string arg);

    public delegate void MiChatClient_stringDelegate(string text);

    public static class LogUtil
    {
        public static void WriteError(string text)
        {
            LogHelper.Log(text);
        }
    }

    /// <summary>
    /// 文件: the folder the user picks for downloads, and downloads into it.
    /// </summary>
    public static class File
    {
        public static bool browserSelectDirectory(FSettings form, out string lastDir)
        {
            lastDir = form.FilesSaveTo;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = lastDir ?? "" })
            {
                if (dialog.ShowDialog(form) != DialogResult.OK)
                    return false;
                form.FilesSaveTo = dialog.SelectedPath;
                return true;
            }
        }

        // the file at url saved in dir, named after title with the first of the extensions its address does not name otherwise
        public static string downLoadTitledFiles(string url, string title, string dir, string[] extensions)
        {
            try
            {
                string name = Path.GetFileName(new Uri(title).AbsolutePath);
                if (!extensions.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase)))
                    name += extensions[0];
                string file = Path.Combine(dir, name);
                using (WebClient client = new WebClient())
                    client.DownloadFile(url, file);
                return file;
            }
            catch (Exception ex)
            {
                LogHelper.Log("downLoadTitledFiles", ex.ToString());
                return null;
            }
        }
    }
}

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 提示: a non-empty message shows as a tip on the settings page.
    /// </summary>
    public static class tipOther
    {
        public static void ToTip(string message, bool error)
        {
            if (string.IsNullOrEmpty(message))
                return;
            FSettings form = FSettings.Instance;
            if (form != null)
                form.ExecuteJavascript("showTip(" + JsonConvert.SerializeObject(message) + ");");
            else
                LogHelper.Log("tipOther", message);
        }
    }
}

namespace Mi.Common
{
    /// <summary>
    /// 回调页面的成功与失败
    /// </summary>
    public static class JavascriptCallbackResultExtensions
    {
        public static void Success(this CefSharp.IJavascriptCallback jscb, object data)
        {
            jscb.ExecuteAsync(new { success = true, data = data });
        }

        public static void Fail(this CefSharp.IJavascriptCallback jscb, string message)
        {
            jscb.ExecuteAsync(new { success = false, message = message });
        }
    }
}
