using System;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Handler;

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
            get { return jScript ?? (jScript = new JsCallbackScript(this.webBrowser)); }
        }

        // 页面浏览器 (Browser.HtmlCtrl)
        internal FSettingsBrowser Browser
        {
            get { return new FSettingsBrowser { HtmlCtrl = this.webBrowser }; }
        }

        internal class FSettingsBrowser
        {
            internal ChromiumWebBrowser HtmlCtrl;

            // 浏览器所在的窗口
            internal Form ParentForm
            {
                get { return HtmlCtrl == null ? null : HtmlCtrl.FindForm(); }
            }
        }

        // 页面浏览器 (FBrowser1.ParentForm)
        internal FSettingsBrowser FBrowser1
        {
            get { return Browser; }
        }

        internal void Invoke(Action action)
        {
            if (this.InvokeRequired)
                base.Invoke(action);
            else
                action();
        }

        // 企业认证与站点: each posts to /api/enterprise/<name> and answers the page function of that name
        private void EnterpriseRequest(string name, string param)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                string reply = ChannelApi.Post("/api/enterprise/" + name, param);
                this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript(name + "(" + reply + ");"));
            });
        }

        internal void EnterpriseReady()
        {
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
            return jscb != null && jscb.CanExecute;
        }

        private SettingsJs settingsJs;

        // 回调页面 (CallBackJS)
        internal SettingsJs js
        {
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
                form.InvokeOnUiThreadIfRequired(() => form.ExecuteJavascript(key + "(" + (string.IsNullOrWhiteSpace(result) ? "null" : result) + ");"));
            }

            // the page's callback gets the key and the reply
            internal void CallBackJS(IJavascriptCallback jscb, string key, string result)
            {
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
            this.InvokeOnUiThreadIfRequired(() => ExecuteJavascript(callback + "(" + msg + ");"));
        }

        // 界面文字
        internal SettingsLanguage Language
        {
            get { return new SettingsLanguage(); }
        }

        internal class SettingsLanguage
        {
            internal string Failure
            {
                get { return Res.Setting.String10; }
            }
        }

        internal void InvokeAction(Action action)
        {
            this.InvokeOnUiThreadIfRequired(action);
        }

        internal void SafeInvoke(Action action)
        {
            this.InvokeOnUiThreadIfRequired(action);
        }

        internal void InvokeActionWithParam<T>(Action<T> action, T param)
        {
            this.InvokeOnUiThreadIfRequired(() => action(param));
        }
    }
}
