// Stand-in for CefSharp (the Chromium renderer cannot run here): the WinForms ChromiumWebBrowser
// control, CefSettings, ChromeWidgetMessageInterceptor and ControlExtensions. The control renders
// nothing: it shows the address it was given, logs every script sent to the page, and has one
// input line where a person types the call the page's own script would make on a bound object.
// As the browser does, it asks its MenuHandler for the context menu of its page area (the log) and
// its RequestHandler about each address it loads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.Internals;
using Newtonsoft.Json;

namespace CefSharp.WinForms
{
    public class CefSettings : AbstractCefSettings
    {
    }

    /// <summary>
    /// The browser control. What it does here:
    /// <list type="bullet">
    /// <item>When its handle is created it raises, on the UI thread (posted with BeginInvoke),
    /// IsBrowserInitializedChanged and then FrameLoadEnd for the main frame (IsMain, Url = Address,
    /// HttpStatusCode 200). Load(url) changes Address and raises FrameLoadEnd again.</item>
    /// <item>Every script sent to the page (ExecuteScriptAsync / EvaluateScriptAsync /
    /// IFrame.ExecuteJavaScriptAsync) and every execution of a callback the page passed
    /// ("callback(args as JSON)") is added to <see cref="ScriptLog"/> and to the visible log.
    /// Scripts are logged even before the browser is initialized (the real one throws).</item>
    /// <item>The input line at the bottom takes a page call such as
    /// <c>ipc.login({"accountid":100000})</c> and runs it with <see cref="CallFromPage"/> on a
    /// thread-pool thread; the call, its return value ("=> value", JSON) and any exception go
    /// into the visible log only.</item>
    /// <item>A right-click in the page area (the log) asks MenuHandler for the menu
    /// (OnBeforeContextMenu, with the log's edit and type flags); a menu with items is shown
    /// unless RunContextMenu shows it itself, the chosen item goes to OnContextMenuCommand (false:
    /// the log copies, as the browser's own command would), and OnContextMenuDismissed
    /// follows.</item>
    /// <item>Each address it loads (the first one once initialized, then each Load) goes through
    /// RequestHandler: OnBeforeBrowse (true cancels), then OnBeforeResourceLoad (Cancel cancels).
    /// The visible log gets "GET address" with the headers the handler set, or "cancelled
    /// address"; a cancelled address is not loaded (Address and FrameLoadEnd stay as they were).</item>
    /// </list>
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly JavascriptObjectRepository javascriptObjectRepository = new JavascriptObjectRepository();
        private readonly StandInBrowser browser;
        private readonly object logLock = new object();
        private readonly List<string> scriptLog = new List<string>();
        private readonly List<string> visibleLog = new List<string>();
        private readonly Label addressLabel;
        private readonly RichTextBox logBox;
        private readonly TextBox inputBox;
        private bool logBoxLive;
        private bool initializationPosted;
        private long lastCallbackId;
        private volatile string address;
        private volatile bool isBrowserInitialized;

        public ChromiumWebBrowser(string address, IRequestContext requestContext = null)
        {
            this.address = address;
            RequestContext = requestContext;
            browser = new StandInBrowser(this);

            // A RichTextBox, since Mono's multi-line TextBox keeps one line's height when docked.
            logBox = new RichTextBox
            {
                ReadOnly = true,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9f),
                ContextMenuStrip = new ContextMenuStrip(),
            };
            logBox.ContextMenuStrip.Opening += ContextMenu_Opening;
            logBox.ContextMenuStrip.Closed += (s, e) => MenuHandler?.OnContextMenuDismissed(this, browser, browser.MainFrame);
            addressLabel = new Label
            {
                Dock = DockStyle.Top,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                BackColor = SystemColors.Info,
                Text = AddressLabelText(address),
            };
            inputBox = new TextBox { Dock = DockStyle.Fill };
            inputBox.KeyDown += InputBox_KeyDown;
            var callButton = new Button { Text = "Call", Dock = DockStyle.Right, Width = 60 };
            callButton.Click += (s, e) => RunInputLine();
            var inputPanel = new Panel { Dock = DockStyle.Bottom, Height = inputBox.PreferredHeight + 4 };
            inputPanel.Controls.Add(inputBox);
            inputPanel.Controls.Add(callButton);

            // The Fill control goes first so that it is docked last, in the space left over.
            Controls.Add(logBox);
            Controls.Add(addressLabel);
            Controls.Add(inputPanel);
        }

        public event EventHandler<IsBrowserInitializedChangedEventArgs> IsBrowserInitializedChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        /// <summary>The address last given to the constructor or to <see cref="Load"/>.</summary>
        public string Address => address;

        public bool IsBrowserInitialized => isBrowserInitialized;

        public IRequestContext RequestContext { get; }

        public IJavascriptObjectRepository JavascriptObjectRepository => javascriptObjectRepository;

        public IContextMenuHandler MenuHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDisplayHandler DisplayHandler { get; set; }
        public IResourceHandlerFactory ResourceHandlerFactory { get; set; }

        /// <summary>
        /// A snapshot (thread-safe) of everything sent to the page, in order: each script as it was
        /// sent, and "callback(arg,arg)" with the arguments as JSON for each callback execution.
        /// </summary>
        public IReadOnlyList<string> ScriptLog
        {
            get
            {
                lock (logLock)
                {
                    return scriptLog.ToArray();
                }
            }
        }

        public IBrowser GetBrowser() => browser;

        /// <summary>Changes <see cref="Address"/>; once initialized, the RequestHandler is asked first and FrameLoadEnd follows on the UI thread.</summary>
        public void Load(string url)
        {
            if (isBrowserInitialized && !RequestAllowed(url)) return;
            address = url;
            RunOnUiThread(() => addressLabel.Text = AddressLabelText(url));
            if (isBrowserInitialized) RunOnUiThread(RaiseFrameLoadEnd);
        }

        /// <summary>
        /// Runs a call the page would make, e.g. <c>ipc.login({"name":"admin"})</c>,
        /// <c>JSCSharp.loadCurrentSession("v1")</c> or <c>JSCSharp.Ready(callback)</c>,
        /// synchronously on the calling thread, and returns the method's return value (null for a
        /// void method). The object is looked up in JavascriptObjectRepository and the method by
        /// name (case-sensitive, public instance, not [JavascriptIgnore], fitting arity). JSON
        /// arguments convert to the parameter types; a string parameter takes a JSON string's value
        /// or the JSON text of any other value; an IJavascriptCallback parameter takes the bare word
        /// <c>callback</c>, which gives a callback that logs what ExecuteAsync is given.
        /// Throws FormatException for text that is not such a call, ArgumentException for an
        /// unknown object or method or an argument that does not convert; an exception thrown by
        /// the method itself propagates unwrapped. Nothing is written to the visible log.
        /// </summary>
        public object CallFromPage(string call)
        {
            return CallFromPage(call, out _);
        }

        private object CallFromPage(string call, out bool returnsVoid)
        {
            var pageCall = PageCall.Parse(call);
            if (!javascriptObjectRepository.TryGetObject(pageCall.ObjectName, out var target))
            {
                throw new ArgumentException($"No object is bound with the name '{pageCall.ObjectName}'.");
            }
            return pageCall.Invoke(target, () => new StandInJavascriptCallback(this, Interlocked.Increment(ref lastCallbackId)), out returnsVoid);
        }

        internal void LogScript(string script)
        {
            lock (logLock)
            {
                scriptLog.Add(script);
            }
            WriteVisibleLog(script);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            lock (logLock)
            {
                logBox.Text = visibleLog.Count == 0 ? string.Empty : string.Join(Environment.NewLine, visibleLog) + Environment.NewLine;
                logBoxLive = true;
            }
            addressLabel.Text = AddressLabelText(address);
            if (!initializationPosted)
            {
                initializationPosted = true;
                BeginInvoke(new Action(RaiseInitialized));
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            lock (logLock)
            {
                logBoxLive = false;
            }
            base.OnHandleDestroyed(e);
        }

        private void RaiseInitialized()
        {
            isBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, new IsBrowserInitializedChangedEventArgs(true));
            if (RequestAllowed(address)) RaiseFrameLoadEnd();
        }

        /// <summary>
        /// Asks RequestHandler about <paramref name="url"/> as the browser does before it loads it:
        /// OnBeforeBrowse, then OnBeforeResourceLoad. Logs the request with the headers the handler
        /// set, or that it was cancelled; true when it may load.
        /// </summary>
        private bool RequestAllowed(string url)
        {
            var request = new StandInRequest(url);
            var handler = RequestHandler;
            bool allowed = handler == null
                           || (!handler.OnBeforeBrowse(this, browser, browser.MainFrame, request, false, false)
                               && handler.OnBeforeResourceLoad(this, browser, browser.MainFrame, request, null) != CefReturnValue.Cancel);
            WriteVisibleLog(allowed ? "GET " + url + string.Concat(request.Headers.AllKeys.Select(k => "  " + k + ": " + request.Headers[k])) : "cancelled " + url);
            return allowed;
        }

        /// <summary>
        /// A right-click in the log: MenuHandler fills the menu (OnBeforeContextMenu) from the log's
        /// edit and type flags; an empty menu, or one RunContextMenu shows itself, is not shown.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            var strip = (ContextMenuStrip)sender;
            strip.Items.Clear();
            var handler = MenuHandler;
            var parameters = new StandInContextMenuParams(logBox);
            var model = new StandInMenuModel();
            handler?.OnBeforeContextMenu(this, browser, browser.MainFrame, parameters, model);
            if (handler == null || model.Count == 0 || handler.RunContextMenu(this, browser, browser.MainFrame, parameters, model, null))
            {
                e.Cancel = true;
                return;
            }
            foreach (var entry in model.Entries)
            {
                if (entry.Key == CefMenuCommand.NotFound)
                {
                    strip.Items.Add(new ToolStripSeparator());
                    continue;
                }
                var command = entry.Key;
                strip.Items.Add(entry.Value, null, (s, a) =>
                {
                    // false: the browser carries out its own command (the read-only log's is Copy).
                    if (!handler.OnContextMenuCommand(this, browser, browser.MainFrame, parameters, command, CefEventFlags.None) && command == CefMenuCommand.Copy) logBox.Copy();
                });
            }
        }

        private void RaiseFrameLoadEnd()
        {
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, browser.MainFrame, 200));
        }

        private void InputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                RunInputLine();
            }
        }

        private void RunInputLine()
        {
            var call = inputBox.Text.Trim();
            if (call.Length == 0) return;
            inputBox.Clear();
            WriteVisibleLog("> " + call);
            Task.Run(() =>
            {
                try
                {
                    var result = CallFromPage(call, out var returnsVoid);
                    if (!returnsVoid) WriteVisibleLog("=> " + ToJson(result));
                }
                catch (Exception ex)
                {
                    WriteVisibleLog("! " + ex.GetType().Name + ": " + ex.Message);
                }
            });
        }

        private void WriteVisibleLog(string line)
        {
            // Very long scripts are cut in the visible log (ScriptLog keeps them whole): a text box
            // under Mono slows to a crawl on lines of hundreds of kilobytes.
            if (line.Length > 2000) line = line.Substring(0, 2000) + " …";
            bool live;
            lock (logLock)
            {
                visibleLog.Add(line);
                live = logBoxLive;
            }
            // Before the handle exists the line waits in visibleLog; OnHandleCreated shows it.
            if (live) RunOnUiThread(() => logBox.AppendText(line + Environment.NewLine));
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread (posted), or at once without a handle.</summary>
        private void RunOnUiThread(Action action)
        {
            if (!IsHandleCreated)
            {
                if (!InvokeRequired) action();
                return;
            }
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The handle went away meanwhile; there is nothing left to show it in.
            }
        }

        internal static string ToJson(object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value, Formatting.None);
            }
            catch (JsonException)
            {
                return value?.ToString() ?? "null";
            }
        }

        private static string AddressLabelText(string url) => "CefSharp stand-in: " + url;

        private sealed class StandInBrowser : IBrowser
        {
            internal StandInBrowser(ChromiumWebBrowser owner)
            {
                MainFrame = new StandInFrame(owner);
            }

            public IFrame MainFrame { get; }
        }

        private sealed class StandInFrame : IFrame
        {
            private readonly ChromiumWebBrowser owner;

            internal StandInFrame(ChromiumWebBrowser owner)
            {
                this.owner = owner;
            }

            public bool IsMain => true;

            public string Url => owner.Address;

            public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
            {
                owner.LogScript(code);
            }

            public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
            {
                owner.LogScript(script);
                return Task.FromResult(new JavascriptResponse { Success = true, Result = null });
            }

            public void Dispose()
            {
            }
        }

        /// <summary>The page address being loaded, with the headers a request handler may set.</summary>
        private sealed class StandInRequest : IRequest
        {
            internal StandInRequest(string url)
            {
                Url = url;
            }

            public string Url { get; }

            public NameValueCollection Headers { get; set; } = new NameValueCollection();
        }

        /// <summary>The edit and type flags of a right-click in the log box: a read-only page that can copy a selection and select all.</summary>
        private sealed class StandInContextMenuParams : IContextMenuParams
        {
            internal StandInContextMenuParams(TextBoxBase box)
            {
                bool selected = box.SelectionLength > 0;
                EditStateFlags = (selected ? ContextMenuEditState.CanCopy : 0) | (box.TextLength > 0 ? ContextMenuEditState.CanSelectAll : 0);
                TypeFlags = ContextMenuType.Page | (selected ? ContextMenuType.Selection : 0);
            }

            public ContextMenuEditState EditStateFlags { get; }

            public ContextMenuType TypeFlags { get; }
        }

        /// <summary>The menu a handler builds: its items in order, a separator as NotFound.</summary>
        private sealed class StandInMenuModel : IMenuModel
        {
            internal readonly List<KeyValuePair<CefMenuCommand, string>> Entries = new List<KeyValuePair<CefMenuCommand, string>>();

            public int Count => Entries.Count;

            public bool Clear()
            {
                Entries.Clear();
                return true;
            }

            public bool AddItem(CefMenuCommand commandId, string label)
            {
                Entries.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
                return true;
            }

            public bool AddSeparator()
            {
                Entries.Add(new KeyValuePair<CefMenuCommand, string>(CefMenuCommand.NotFound, null));
                return true;
            }
        }

        private sealed class StandInJavascriptCallback : IJavascriptCallback
        {
            private readonly ChromiumWebBrowser owner;
            private volatile bool isDisposed;

            internal StandInJavascriptCallback(ChromiumWebBrowser owner, long id)
            {
                this.owner = owner;
                Id = id;
            }

            public long Id { get; }

            public bool CanExecute => !isDisposed;

            public bool IsDisposed => isDisposed;

            /// <summary>Logs "callback(args as JSON)"; after Dispose it throws ObjectDisposedException, as CefSharp does.</summary>
            public Task<JavascriptResponse> ExecuteAsync(params object[] parms)
            {
                if (isDisposed) throw new ObjectDisposedException(nameof(IJavascriptCallback));
                var args = parms == null ? "null" : string.Join(",", parms.Select(ToJson));
                owner.LogScript(PageCall.CallbackWord + "(" + args + ")");
                return Task.FromResult(new JavascriptResponse { Success = true, Result = null });
            }

            public void Dispose()
            {
                isDisposed = true;
            }
        }
    }

    /// <summary>
    /// Forwards the window messages of Chromium's child window to the form. There is no such
    /// window here, so <see cref="SetupLoop"/> does nothing.
    /// </summary>
    public static class ChromeWidgetMessageInterceptor
    {
        public static void SetupLoop(ChromiumWebBrowser browser, Action<Message> forwardAction)
        {
        }
    }
}

namespace CefSharp.WinForms.Internals
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> at once on the control's thread; from another thread it is
        /// posted with BeginInvoke and this returns without waiting.
        /// </summary>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
