/*
 * Gathers the form-side services that the channel parts of the settings bridge rely on. They
 * answer the page by building script text of the form name(json), and move work onto the window's
 * thread through CefSharp's InvokeOnUiThreadIfRequired. Server requests go through ChannelApi.
 * Enterprise requests and uploads run on pool threads and switch back to the UI thread before
 * touching the page. On load the form builds a hidden tree of named WeChat views. Other members
 * fetch server data on every read, export server lists as CSV and download files to chosen
 * locations.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MiChatLibrary.WeChat.JSApi;
using Newtonsoft.Json.Linq;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Handler;
using System.Collections;
using System.Net;
using System.Threading.Tasks;
using LandaTix.Code;
using LandaTix.Code.ComObjects.Settings;
using Newtonsoft.Json;

namespace LandaTix.Forms
{
    /// <summary>
    /// What the channel pieces of the settings bridge (official accounts, mini-programs, Douyin,
    /// Weibo, WeCom, WeChat customer service) ask of the settings window.
    /// </summary>
    public partial class FSettings
    {
        private JsCallbackScript jScript;

        // 按名称回调页面
        internal JsCallbackScript JScript
        {
            // Created on first read, bound to this form's webBrowser, and reused afterwards.
            get { return jScript ?? (jScript = new JsCallbackScript(this.webBrowser)); }
        }

        // 页面浏览器 (Browser.HtmlCtrl)
        internal FSettingsBrowser Browser
        {
            // A new wrapper is made on every read, so it always reflects the current webBrowser
            // and keeps no state of its own.
            get { return new FSettingsBrowser { HtmlCtrl = this.webBrowser }; }
        }

        internal class FSettingsBrowser
        {
            internal ChromiumWebBrowser HtmlCtrl;

            // 浏览器所在的窗口
            internal Form ParentForm
            {
                // FindForm walks up the control's parents; the result is null when there is no
                // browser or it is not on a form.
                get { return HtmlCtrl == null ? null : HtmlCtrl.FindForm(); }
            }
        }

        // 页面浏览器 (FBrowser1.ParentForm)
        internal FSettingsBrowser FBrowser1
        {
            // Returns the same kind of wrapper as Browser, created anew each time.
            get { return Browser; }
        }

        internal void Invoke(Action action)
        {
            // From another thread this blocks until the action has run on the window's thread
            // through Control.Invoke; on the window's thread it runs directly.
            if (this.InvokeRequired)
                base.Invoke(action);
            else
                action();
        }

        // 企业认证与站点: each posts to /api/enterprise/<name> and answers the page function of that name
        private void EnterpriseRequest(string name, string param)
        {
            // The post runs on a pool thread, and the script only runs after switching back to the
            // window's thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                string reply = ChannelApi.Post("/api/enterprise/" + name, param);
                // The reply is inserted verbatim, so it must be valid JavaScript such as JSON; a
                // reply of {"code":0} for enterpriseAddSite runs enterpriseAddSite({"code":0});,
                // and a null reply gives a call with no argument.
                this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript(name + "(" + reply + ");"));
            });
        }

        internal void EnterpriseReady()
        {
            // Requests that carry no data send a null param.
            EnterpriseRequest("enterpriseReady", null);
        }

        internal void EnterpriseLoadSitePage()
        {
            EnterpriseRequest("enterpriseLoadSitePage", null);
        }

        internal void GetEnterpriseVerify()
        {
            EnterpriseRequest("getEnterpriseVerify", null);
        }

        internal void EnterpriseAddSite(string param)
        {
            EnterpriseRequest("enterpriseAddSite", param);
        }

        internal void EnterpriseUpdateSite(string param)
        {
            EnterpriseRequest("enterpriseUpdateSite", param);
        }

        internal void EnterpriseDelSite(string param)
        {
            EnterpriseRequest("enterpriseDelSite", param);
        }

        internal void EnterpriseUpdateEnterpriseInfo(string param)
        {
            EnterpriseRequest("enterpriseUpdateEnterpriseInfo", param);
        }

        internal void AddEnterpriseVerify(string param)
        {
            EnterpriseRequest("addEnterpriseVerify", param);
        }

        internal void EditEnterpriseVerify(string param)
        {
            EnterpriseRequest("editEnterpriseVerify", param);
        }

        // 当前页面的浏览器与其脚本前缀 (TargetURL + "name(" + json + ")")
        internal ChromiumWebBrowser CurrentBrowser
        {
            get { return this.webBrowser; }
        }

        internal string TargetURL
        {
            get { return string.Empty; }
        }

        // 抖音页面的消息名 (the page function each reply goes to)
        internal static class MSGKEY
        {
            /// <summary>
            /// Each constant's value equals its name, so the key used to call back is also the page
            /// function's name.
            /// </summary>
            internal const string addKWReply = "addKWReply";
            internal const string addOrUpdateMediaGroupReply = "addOrUpdateMediaGroupReply";
            internal const string addSyncFansTaskReply = "addSyncFansTaskReply";
            internal const string batchUpdateMediaReply = "batchUpdateMediaReply";
            internal const string delKWReply = "delKWReply";
            internal const string delMassResult = "delMassResult";
            internal const string delMediaGroupReply = "delMediaGroupReply";
            internal const string delMediaReply = "delMediaReply";
            internal const string delTagsReply = "delTagsReply";
            internal const string fastInviteChatReply = "fastInviteChatReply";
            internal const string getFanDetailReply = "getFanDetailReply";
            internal const string getFansPagingReply = "getFansPagingReply";
            internal const string getImgMediaPagingReply = "getImgMediaPagingReply";
            internal const string getMassReply = "getMassReply";
            internal const string getParametersReply = "getParametersReply";
            internal const string imgMediareadyReply = "imgMediareadyReply";
            internal const string loadKeywordsReply = "loadKeywordsReply";
            internal const string loadMassDetailReply = "loadMassDetailReply";
            internal const string massReadyReply = "massReadyReply";
            internal const string updateFanRemarkReply = "updateFanRemarkReply";
            internal const string updateFaninfoReply = "updateFaninfoReply";
            internal const string updateImgMediaReply = "updateImgMediaReply";
            internal const string updateKWReply = "updateKWReply";
        }

        internal static bool checkJscb(IJavascriptCallback jscb)
        {
            // False for a missing callback or one whose CanExecute reports it can no longer run,
            // so callers skip it silently.
            return jscb != null && jscb.CanExecute;
        }

        private SettingsJs settingsJs;

        // 回调页面 (CallBackJS)
        internal SettingsJs js
        {
            // Created once on first use; it holds this form for every later callback.
            get { return settingsJs ?? (settingsJs = new SettingsJs(this)); }
        }

        internal class SettingsJs
        {
            private readonly FSettings form;

            internal SettingsJs(FSettings form)
            {
                this.form = form;
            }

            // the page function of the key gets the reply
            internal void CallBackJS(string key, string result)
            {
                // A blank or whitespace result becomes null so the script stays valid; key
                // getMassReply with an empty result runs getMassReply(null);.
                form.InvokeOnUiThreadIfRequired(() => form.ExecuteJavascript(key + "(" + (string.IsNullOrWhiteSpace(result) ? "null" : result) + ");"));
            }

            // the page's callback gets the key and the reply
            internal void CallBackJS(IJavascriptCallback jscb, string key, string result)
            {
                // Unlike the overload above, this executes the callback from the current thread,
                // passing key and result as two string arguments.
                if (checkJscb(jscb))
                    jscb.ExecuteAsync(key, result);
            }

            internal void CallBackJS(IJavascriptCallback jscb, string result)
            {
                if (checkJscb(jscb))
                    jscb.ExecuteAsync(result);
            }
        }

        // 回调页面的函数: callback(msg)
        internal void JsCefCallback(string callback, string msg)
        {
            // msg is inserted verbatim with no null substitution, so it must already be a
            // JavaScript expression; a null msg produces callback();.
            this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript(callback + "(" + msg + ");"));
        }

        // 界面文字
        internal SettingsLanguage Language
        {
            // A new instance on each read; Failure reads Res.Setting.String10 each time.
            get { return new SettingsLanguage(); }
        }

        internal class SettingsLanguage
        {
            internal string Failure
            {
                get { return Res.Setting.String10; }
            }
        }

        // 公众号接口视图 (panel2 → ucMsgView → tabControl1 → tabPageCW → splitContainer1.Panel2, and the
        // poster views), hidden: the bridge's requests go through them
        protected override void OnLoad(EventArgs e)
        {
            // The views are added before base.OnLoad raises the Load event, so Load handlers
            // already find them.
            AddWechatViews();
            base.OnLoad(e);
        }

        private void AddWechatViews()
        {
            // Visible is false on this outer panel, so nothing in the tree below it is shown.
            Panel panel2 = new Panel { Name = "panel2", Visible = false };
            UcMDBaseView msgView = new UcMDBaseView { Name = "ucMsgView" };
            TabControl tabControl1 = new TabControl { Name = "tabControl1" };
            TabPage tabPageCW = new TabPage { Name = "tabPageCW" };
            SplitContainer splitContainer1 = new SplitContainer { Name = "splitContainer1" };
            // Each row pairs the two strings given to one UcBaseView; eleven rows give eleven
            // views.
            string[,] views = {
                { "UcGetTagView", "wechatGetTag" }, { "UcAddTagView", "wechatAddTag" }, { "UcUpdTagView", "wechatUpdTag" }, { "UcDelTagView", "wechatDelTag" },
                { "ucGetMassView", "wechatGetMass" }, { "UcAddMassView", "wechatAddMass" }, { "UcUpdMassView", "wechatUpdMass" }, { "UcDelMassView", "wechatDelMass" },
                { "UcPreviewSendView", "wechatPreviewSend" }, { "UcGetFansCountView", "wechatGetFansCount" }, { "UcGetTemplateView", "wechatGetTemplate" } };
            // GetLength(0) counts rows, not cells.
            for (int i = 0; i < views.GetLength(0); i++)
                splitContainer1.Panel2.Controls.Add(new UcBaseView(views[i, 0], views[i, 1]));
            // The tree is nested inside-out: split container into tab page, tab control, message
            // view, then panel2.
            tabPageCW.Controls.Add(splitContainer1);
            tabControl1.Controls.Add(tabPageCW);
            msgView.Controls.Add(tabControl1);
            panel2.Controls.Add(msgView);
            // The poster view holds its template view as a child and sits beside the message view
            // in panel2.
            UcBaseView posterView = new UcBaseView("UcPosterView", "wechatGetPosterTemplate");
            posterView.Controls.Add(new UcBaseView("UcaddPosTempView", "wechatAddPosterTemplate"));
            panel2.Controls.Add(posterView);
            panel2.Controls.Add(new Panel { Name = "UcPosCommView" });
            this.Controls.Add(panel2);
        }

        // 粉丝备注: the number of fans the server changed
        internal int UpdByRemark(string remark, JArray conversations)
        {
            // remark and the conversations array are sent together in one JSON object.
            JObject reply = ChannelApi.PostObject("/mpapi/wechatUpdByRemark", new JObject { ["remark"] = remark, ["conversations"] = conversations }.ToString());
            // A null reply gives 0; otherwise data.count is read through Check_Int.
            return reply == null ? 0 : CheckData.Check_Int(reply["data"]?["count"]);
        }

        // 导出粉丝 (all, or the page of fans shown)
        internal void OpenWXFansS(bool isall)
        {
            // The isall flag is the whole filter sent, and the file name offered is
            // wechatFans.csv.
            ExportList("/mpapi/wechatFans", new JObject { ["isall"] = isall });
        }

        // 自动回复规则 (parameters, rules, rule model) as the server keeps them
        internal WechatAutoReply Jso
        {
            // Each read posts a new request, so a caller reading Config, RuleList and RuleModel
            // should keep one instance.
            get { return new WechatAutoReply(ChannelApi.PostObject("/mpapi/wechatLoadAutoReplyRule", null)); }
        }

        internal class WechatAutoReply
        {
            internal WechatAutoReply(JObject reply)
            {
                // The null-conditional reads leave RuleList and RuleModel null when the reply or
                // its data is missing, instead of throwing.
                JToken data = reply?["data"];
                Config = new JObject { ["parameters"] = data?["parameters"] };
                RuleList = data?["rules"];
                RuleModel = data?["model"];
            }

            internal JObject Config;
            internal JToken RuleList;
            internal JToken RuleModel;
        }

        /// <summary>
        /// The three rule edits post the page's text as is and discard the reply.
        /// </summary>
        internal void UpAutoReplyRule(string param) { ChannelApi.Post("/mpapi/wechatUpAutoReplyRule", param); }

        internal void AddAutoReplyRule(string param) { ChannelApi.Post("/mpapi/wechatAddAutoReplyRule", param); }

        internal void DelAutoReplyRule(string param) { ChannelApi.Post("/mpapi/wechatDelAutoReplyRule", param); }

        // 导出: the list the server gives for the page's filter, saved as a CSV file the user picks
        internal void ExportList(string path, JObject obj)
        {
            JObject reply = ChannelApi.PostObject(path, obj.ToString());
            // Rows come from data when it is an array, otherwise from data.list; anything else
            // counts as no rows.
            JArray rows = reply == null ? null : (reply["data"] as JArray ?? reply["data"]?["list"] as JArray);
            // With no rows the reply is logged and no dialog is shown.
            if (rows == null || rows.Count == 0)
            {
                LogHelper.Log("ExportList:" + path, reply?.ToString());
                return;
            }
            // The default file name is the last path segment plus .csv.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV(*.csv)|*.csv", FileName = path.Split('/').Last() + ".csv" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Columns are the union of property names over all object rows, so rows with
                // different fields still line up; non-object rows are skipped.
                string[] columns = rows.OfType<JObject>().SelectMany(r => r.Properties().Select(p => p.Name)).Distinct().ToArray();
                StringBuilder csv = new StringBuilder(string.Join(",", columns)).AppendLine();
                foreach (JObject row in rows.OfType<JObject>())
                    csv.AppendLine(string.Join(",", columns.Select(c => "\"" + (row[c]?.ToString() ?? "").Replace("\"", "\"\"") + "\"")));
                // Encoding.UTF8 writes a byte order mark ahead of the text.
                System.IO.File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
            }
        }

        internal void InvokeAction(Action action)
        {
            // InvokeAction and SafeInvoke both hand the action to InvokeOnUiThreadIfRequired,
            // unlike Invoke above, which calls Control.Invoke.
            this.InvokeOnUiThreadIfRequired(action);
        }

        internal void SafeInvoke(Action action)
        {
            this.InvokeOnUiThreadIfRequired(action);
        }

        internal void InvokeActionWithParam<T>(Action<T> action, T param)
        {
            // param is captured in the closure and passed when the action runs on the window's
            // thread.
            this.InvokeOnUiThreadIfRequired(() => action(param));
        }
    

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
                // Each read posts again; menuData is null unless data is a JSON array, which is
                // converted to a list of FriendMenu.
                return new WechatMenuTree { menuData = reply?["data"] is JArray ? new WechatMenuData { data = reply["data"].ToObject<System.Collections.Generic.List<FriendMenu>>() } : null };
            }
        }

        // 页面的请求在窗口的线程上执行; an error is logged
        internal void VoidFunction(Action action)
        {
            // Exceptions from the action are caught on the window's thread and logged, so they
            // never reach the caller or the page.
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
            // The list is wrapped as an object with a menus property before posting; the reply is
            // ignored.
            ChannelApi.Post("/mpapi/wechatSetMenu", JsonConvert.SerializeObject(new { menus = menus }));
        }

        // 公众号的菜单重新载入 (the page gets them)
        internal void LoadLeftMenus(string code)
        {
            // This posts on the caller's thread and runs the script without switching threads; the
            // reply goes in verbatim.
            string reply = ChannelApi.Post("/mpapi/wechatGetMenus", JsonConvert.SerializeObject(new { code = code }));
            ExecuteJavascript("LoadLeftMenus(" + reply + ");");
        }

        // 选择并上传文件: the server's reply goes to the page function of this name
        internal void openSelectFileDialog2Upload()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Res.Setting.String84 })
            {
                // Cancelling ends the call without any page call.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                string file = dialog.FileName;
                Task.Run(() =>
                {
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/upload", new System.Collections.Generic.List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
                    // The reply is sent compact when it parses to an object; otherwise the page
                    // gets null.
                    this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript("openSelectFileDialog2Upload(" + (result.JsonToObject<JObject>()?.ToString(Formatting.None) ?? "null") + ");"));
                });
            }
        }

        internal string getNowTimeStr(string format)
        {
            // Local time, formatted with the .NET format string the page supplies.
            return DateTime.Now.ToString(format);
        }

        // 等待中执行: the work runs off the window's thread, its end shown as a tip
        internal void showWaitFormCenterScreen(Form owner, string name, string text, WaitFormDoEventsCallback work, string arg)
        {
            // name and text are logged, then the call returns at once while work runs on a pool
            // thread, any exception logged under name.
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
            // arg must hold both parts; a url starting with / is relative to Config.ServerURL, so
            // /v/a.amr$||$a.amr downloads Config.ServerURL + /v/a.amr into a.amr.
            string[] parts = arg.Split(new[] { "$||$" }, StringSplitOptions.None);
            // The download is synchronous and blocks the calling thread until it ends or throws.
            using (WebClient client = new WebClient())
                client.DownloadFile(parts[0].StartsWith("/") ? Config.ServerURL + parts[0] : parts[0], parts[1]);
            tipOther.ToTip(parts[1], false);
        }

        // 下载服务器生成的文件 (path on the server) into the chosen folder; done hears the file
        internal void startWaitDownLoadFiles(string url, string path, MiChatClient_stringDelegate done, int timeout)
        {
            // FilesSaveTo is read on the calling thread before the task starts.
            string dir = FilesSaveTo;
            Task.Run(() =>
            {
                string file = null;
                try
                {
                    // The name is qrcode_ plus the local time as yyyyMMddHHmmss and .png; a null
                    // folder makes Path.Combine throw, which lands in the catch.
                    file = Path.Combine(dir, "qrcode_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");
                    using (WebClient client = new WebClient())
                        client.DownloadFile(Config.ServerURL + path, file);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("startWaitDownLoadFiles:" + url, ex.ToString());
                    file = null;
                }
                // done runs exactly once on the window's thread, with the saved path or null after
                // any failure.
                this.InvokeOnUiThreadIfRequired(() => done(file));
            });
        }

        // 查看素材、模板、小程序: the picker dialog of each, on the page's account
        internal void viewMaterial(string json)
        {
            JObject obj = JsonConvert.DeserializeObject(json) as JObject;
            // Text that is not a JSON object leaves obj null, so null is passed to Check_String
            // and Check_Int; Show(this) opens the dialog modeless and owned by this form.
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
