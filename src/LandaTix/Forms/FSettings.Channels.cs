using System;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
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
