using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.ComObjects.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    /// <summary>
    /// What JSSettings.15.cs (official accounts' menus, materials and downloads) asks of the
    /// settings window.
    /// </summary>
    public partial class FSettings
    {
        // 当前的公众号用户与其授权码 (none chosen in this window)
        internal WechatFriend CurrFriend { get; set; }

        internal string CurrAuthCode { get; set; }

        // 自定义菜单面板
        internal WechatCustomPanel CustomPanel { get; set; }

        // 下载保存的文件夹
        internal string FilesSaveTo { get; set; }

        // 公众号与其菜单, as the server lists them
        internal WechatMenuTree setRuntime2Tree
        {
            get
            {
                JObject reply = ChannelApi.PostObject("/mpapi/wechatGetMenus", null);
                return new WechatMenuTree { menuData = reply?["data"] is JArray ? new WechatMenuData { data = reply["data"].ToObject<System.Collections.Generic.List<FriendMenu>>() } : null };
            }
        }

        // 页面的请求在窗口的线程上执行; an error is logged
        internal void VoidFunction(Action action)
        {
            this.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("FSettings.VoidFunction", ex.ToString());
                }
            });
        }

        // 菜单同步到服务器
        internal void syncMenus(ArrayList menus)
        {
            ChannelApi.Post("/mpapi/wechatSetMenu", JsonConvert.SerializeObject(new { menus = menus }));
        }

        // 公众号的菜单重新载入 (the page gets them)
        internal void LoadLeftMenus(string code)
        {
            string reply = ChannelApi.Post("/mpapi/wechatGetMenus", JsonConvert.SerializeObject(new { code = code }));
            ExecuteJavascript("LoadLeftMenus(" + reply + ");");
        }

        // 选择并上传文件: the server's reply goes to the page function of this name
        internal void openSelectFileDialog2Upload()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Res.Setting.String84 })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                string file = dialog.FileName;
                Task.Run(() =>
                {
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/upload", new System.Collections.Generic.List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
                    this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript("openSelectFileDialog2Upload(" + (result.JsonToObject<JObject>()?.ToString(Formatting.None) ?? "null") + ");"));
                });
            }
        }

        internal string getNowTimeStr(string format)
        {
            return DateTime.Now.ToString(format);
        }

        // 等待中执行: the work runs off the window's thread, its end shown as a tip
        internal void showWaitFormCenterScreen(Form owner, string name, string text, WaitFormDoEventsCallback work, string arg)
        {
            LogHelper.Log(name, text);
            Task.Run(() =>
            {
                try
                {
                    work(arg);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(name, ex.ToString());
                }
            });
        }

        // 下载语音 ("url$||$file")
        internal void startDownloadVoice(string arg)
        {
            string[] parts = arg.Split(new[] { "$||$" }, StringSplitOptions.None);
            using (WebClient client = new WebClient())
                client.DownloadFile(parts[0].StartsWith("/") ? Config.ServerURL + parts[0] : parts[0], parts[1]);
            tipOther.ToTip(parts[1], false);
        }

        // 下载服务器生成的文件 (path on the server) into the chosen folder; done hears the file
        internal void startWaitDownLoadFiles(string url, string path, MiChatClient_stringDelegate done, int timeout)
        {
            string dir = FilesSaveTo;
            Task.Run(() =>
            {
                string file = null;
                try
                {
                    file = Path.Combine(dir, "qrcode_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");
                    using (WebClient client = new WebClient())
                        client.DownloadFile(Config.ServerURL + path, file);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("startWaitDownLoadFiles:" + url, ex.ToString());
                    file = null;
                }
                this.InvokeOnUiThreadIfRequired(() => done(file));
            });
        }

        // 查看素材、模板、小程序: the picker dialog of each, on the page's account
        internal void viewMaterial(string json)
        {
            JObject obj = JsonConvert.DeserializeObject(json) as JObject;
            new frmMPShareMaterial { AppID = CheckData.Check_String(obj?["appid"]), Media_type = CheckData.Check_Int(obj?["media_type"]) }.Show(this);
        }

        internal void viewTemplate(string json)
        {
            JObject obj = JsonConvert.DeserializeObject(json) as JObject;
            new frmMPTemplate { AppID = CheckData.Check_String(obj?["appid"]) }.Show(this);
        }

        internal void viewApplet(string json)
        {
            JObject obj = JsonConvert.DeserializeObject(json) as JObject;
            new frmChooseApplet { AppID = CheckData.Check_String(obj?["appid"]) }.Show(this);
        }
    }
}
