/*
 * Lets C# answer the page either through a real CefSharp callback object or by a page function
 * name. RetJsCallback wraps a name in NamedCallback, which builds a call script and runs it in the
 * browser given at construction.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code.Common;
using Newtonsoft.Json;

namespace LandaTix.Handler
{
    /// <summary>
    /// 按名称回调页面函数: a callback the page names ("wxKeFuGetParameters") runs as that page
    /// function, its arguments as JSON.
    /// </summary>
    public class JsCallbackScript
    {
        private readonly ChromiumWebBrowser browser;

        public JsCallbackScript(ChromiumWebBrowser browser)
        {
            this.browser = browser;
        }

        public IJavascriptCallback RetJsCallback(string name)
        {
            // Blank names give null, which the by-name trigger treats as nothing to do.
            if (string.IsNullOrWhiteSpace(name))
                return null;
            return new NamedCallback(this, name);
        }

        public void TriggerJsCallback(string name, object result)
        {
            // This overload has no try/catch, so exceptions pass to the caller.
            IJavascriptCallback cb = RetJsCallback(name);
            if (cb != null)
                cb.ExecuteAsync(result);
        }

        public void TriggerJsCallback(IJavascriptCallback jscb, object result)
        {
            try
            {
                // Disposed or released callbacks are skipped; any exception is logged, not thrown.
                if (jscb != null && jscb.CanExecute)
                    jscb.ExecuteAsync(result);
            }
            catch (Exception ex)
            {
                LogHelper.Log("TriggerJsCallback" + ex.ToString());
            }
        }

        private sealed class NamedCallback : IJavascriptCallback
        {
            private readonly JsCallbackScript owner;
            private readonly string name;
            private bool disposed;

            internal NamedCallback(JsCallbackScript owner, string name)
            {
                this.owner = owner;
                this.name = name;
            }

            /// <summary>
            /// Id is 0 for every named callback.
            /// </summary>
            public long Id { get { return 0; } }
            public bool CanExecute { get { return !disposed; } }
            public bool IsDisposed { get { return disposed; } }

            public Task<JavascriptResponse> ExecuteAsync(params object[] parms)
            {
                // Each argument is serialized to JSON and joined with commas, so the name x with
                // {a:1} and 2 becomes x({"a":1},2); a null array gives x().
                string args = parms == null ? "" : string.Join(",", parms.Select(p => JsonConvert.SerializeObject(p, Formatting.None)));
                owner.browser.ExecuteScriptAsync(name + "(" + args + ")");
                // Reports success at once without waiting for the script's outcome.
                return Task.FromResult(new JavascriptResponse { Success = true });
            }

            public void Dispose()
            {
                // Dispose only turns CanExecute off; ExecuteAsync itself does not check it.
                disposed = true;
            }
        }
    }
}
