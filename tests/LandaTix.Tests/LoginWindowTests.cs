/*
 * Opens the login form FLogin on the shared UI thread and finds its single embedded browser. It
 * waits until the page has been sent its loadCache script before any test runs. Tests call the
 * page's bridge object ipc as the page would. They then check the form's state, the local settings
 * in Config, or the default web proxy that Config.SetProxy installs.
 */
using System;
using System.Linq;
using System.Net;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The login window as FMain opens it at start, driven through the page's bridge object "ipc".
    /// </summary>
    [Collection("ui")]
    public class LoginWindowTests : IDisposable
    {
        private readonly UiThread ui = UiThread.Shared;
        private readonly FLogin login;
        private readonly ChromiumWebBrowser browser;

        public LoginWindowTests()
        {
            // Forms must be created and shown on the UI thread, so construction goes through
            // ui.Run.
            login = ui.Run(() => { var f = new FLogin(); f.Show(); return f; });
            browser = ui.Run(() => login.Controls.OfType<ChromiumWebBrowser>().Single());
            // Once loadCache has been sent, the page is ready for the ipc calls, and the first
            // test can read that script.
            ui.WaitFor(() => browser.ScriptLog.Any(s => s.StartsWith("loadCache(")), "loadCache");
        }

        public void Dispose()
        {
            // A test may already have closed the window through ipc.close, so Close runs only
            // while the form still exists.
            ui.Run(() => { if (!login.IsDisposed) login.Close(); });
        }

        [Fact]
        public void Start_LoadsLoginPageAndHandsItTheCache()
        {
            Assert.StartsWith("local://login/index.html?lang=", browser.Address);
            string script = browser.ScriptLog.First(s => s.StartsWith("loadCache("));
            // Cuts off the leading "loadCache(" and the last two characters, leaving the JSON
            // argument. For loadCache({"a":1}); this keeps {"a":1}.
            JObject cache = JObject.Parse(script.Substring("loadCache(".Length, script.Length - "loadCache(".Length - 2));
            // No saved logins while the local database cannot open.
            Assert.Equal(JTokenType.Null, cache["loginlist"].Type);
            Assert.Equal("zh-CN", (string)cache["culture"]);
        }

        [Fact]
        public void PageHelpers_CancelFlagLinksAndClose()
        {
            browser.CallFromPage("ipc.cancelLogin()");
            ui.WaitFor(() => login.Cancel, "cancel flag");

            browser.CallFromPage("ipc.forgetPwd()");
            browser.CallFromPage("ipc.signUp()");
            // The forgot-password and sign-up helpers leave the window open.
            Assert.False(ui.Run(() => login.IsDisposed));

            browser.CallFromPage("ipc.close()");
            ui.WaitFor(() => login.IsDisposed || !login.Visible, "window closed");
        }

        [Fact]
        public void SaveProxy_IsUsedByTheNextLoginsProxySetting()
        {
            browser.CallFromPage("ipc.saveProxy({\"UseProxy\":\"1\",\"ProxyURLHost\":\"127.0.0.1\",\"ProxyPort\":\"3128\",\"ProxyUser\":\"u\",\"ProxyPassword\":\"p\"})");
            // saveProxy only stores the values; they take effect when SetProxy reads them.
            Config.SetProxy();
            var proxy = Assert.IsType<WebProxy>(WebRequest.DefaultWebProxy);
            Assert.Equal(new Uri("http://127.0.0.1:3128/"), proxy.Address);
            Assert.Equal("u", ((NetworkCredential)proxy.Credentials).UserName);

            // A payload missing a key saves nothing.
            browser.CallFromPage("ipc.saveProxy({\"UseProxy\":\"0\",\"ProxyURLHost\":\"127.0.0.9\"})");
            Assert.Equal("1", Config.GetLocalSettingValue("UseProxy"));
            Assert.Equal("127.0.0.1", Config.GetLocalSettingValue("ProxyURLHost"));

            // UseProxy 0 with every key present is saved, and SetProxy then removes the default
            // proxy.
            browser.CallFromPage("ipc.saveProxy({\"UseProxy\":\"0\",\"ProxyURLHost\":\"\",\"ProxyPort\":\"0\",\"ProxyUser\":\"\",\"ProxyPassword\":\"\"})");
            Config.SetProxy();
            Assert.Null(WebRequest.DefaultWebProxy);
        }
    }
}
