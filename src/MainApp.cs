using System;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code
{
    /// <summary>
    /// 程序的窗口: the function-page window and the manager that opens links.
    /// </summary>
    public static class MainApp
    {
        private static FWebView _mainWebViewForm;
        private static readonly object _lock = new object();

        /// <summary>
        /// The one function-page window, made on the first open form's UI thread.
        /// </summary>
        public static FWebView mainWebViewForm
        {
            get
            {
                lock (_lock)
                {
                    if (_mainWebViewForm == null || _mainWebViewForm.IsDisposed)
                    {
                        Func<FWebView> create = () => { var f = new FWebView(); var h = f.Handle; return f; };
                        Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                        _mainWebViewForm = owner != null && owner.InvokeRequired ? (FWebView)owner.Invoke(create) : create();
                    }
                    return _mainWebViewForm;
                }
            }
        }

        public static readonly WindowManager WindowManager = new WindowManager();
    }

    public class WindowManager
    {
        /// <summary>
        /// 打开链接: a function link loads in the function-page window, shown in front; any other
        /// link goes to the system browser.
        /// </summary>
        public void Open(string url, bool isFunction)
        {
            if (!isFunction)
            {
                CheckData.OpenBrowser(url);
                return;
            }
            FWebView form = MainApp.mainWebViewForm;
            form.InvokeOnUiThreadIfRequired(() =>
            {
                form.browserContainer.Load(url);
                form.Show();
                form.BringToFront();
            });
        }
    }
}
