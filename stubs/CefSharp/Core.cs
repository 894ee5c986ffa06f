// Stand-in for CefSharp (the Chromium renderer cannot run here): Cef start-up and settings, the
// browser/frame/request interfaces, the JavaScript binding types, enums, event arguments and the
// WebBrowserExtensions, with only the types and members LandaTix uses, shaped as in CefSharp 73.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>Global start-up and shutdown. Nothing native is loaded here.</summary>
    public static class Cef
    {
        private static readonly TaskFactory uiThreadTaskFactory = new TaskFactory(TaskScheduler.Default);

        /// <summary>
        /// The factory CefSharp uses for its own UI thread. There is no CEF UI thread here, so tasks
        /// run on the thread pool (never on the WinForms thread).
        /// </summary>
        public static TaskFactory UIThreadTaskFactory => uiThreadTaskFactory;

        /// <summary>
        /// Always succeeds and returns true, and may be called more than once (the real one throws on
        /// a second call). The handler's OnContextInitialized is called at once.
        /// </summary>
        public static bool Initialize(AbstractCefSettings cefSettings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            if (cefSettings == null) throw new ArgumentNullException(nameof(cefSettings));
            browserProcessHandler?.OnContextInitialized();
            return true;
        }

        /// <summary>Does nothing: there is no browser process to stop.</summary>
        public static void Shutdown()
        {
        }
    }

    /// <summary>Settings given to <see cref="Cef.Initialize"/>; they are only kept.</summary>
    public abstract class AbstractCefSettings
    {
        private readonly List<CefCustomScheme> cefCustomSchemes = new List<CefCustomScheme>();

        public string UserAgent { get; set; }
        public string AcceptLanguageList { get; set; }
        public string CachePath { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public int UncaughtExceptionStackSize { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

        /// <summary>The schemes registered so far, in registration order.</summary>
        public IEnumerable<CefCustomScheme> CefCustomSchemes => cefCustomSchemes;

        public void RegisterScheme(CefCustomScheme cefCustomScheme)
        {
            if (cefCustomScheme == null) throw new ArgumentNullException(nameof(cefCustomScheme));
            cefCustomSchemes.Add(cefCustomScheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public string DomainName { get; set; }
        public bool IsSecure { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    /// <summary>Process-wide switches; they are only kept.</summary>
    public static class CefSharpSettings
    {
        public static bool FocusedNodeChangedEnabled { get; set; }
        public static bool LegacyJavascriptBindingEnabled { get; set; }
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    // ---- browser, frame, request ------------------------------------------------------------

    /// <summary>What the ChromiumWebBrowser control is to handlers and extension methods.</summary>
    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        bool IsBrowserInitialized { get; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        IContextMenuHandler MenuHandler { get; set; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        IDragHandler DragHandler { get; set; }
        IRequestHandler RequestHandler { get; set; }
        IDisplayHandler DisplayHandler { get; set; }
        IResourceHandlerFactory ResourceHandlerFactory { get; set; }
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IFrame : IDisposable
    {
        bool IsMain { get; }
        string Url { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IRequest
    {
        string Url { get; }
        NameValueCollection Headers { get; set; }
    }

    public interface IRequestContext { }
    public interface IRequestCallback { }
    public interface IWindowInfo { }
    public interface IBrowserSettings { }
    public interface IPopupFeatures { }
    public interface IDragData { }
    public interface IExtension { }
    public interface IGetExtensionResourceCallback { }
    public interface IRunContextMenuCallback { }

    /// <summary>Handed to a resource handler; Continue tells the browser the response is ready.</summary>
    public interface ICallback : IDisposable
    {
        void Continue();
    }

    public interface IContextMenuParams
    {
        ContextMenuEditState EditStateFlags { get; }
        ContextMenuType TypeFlags { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
        bool AddSeparator();
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public struct DraggableRegion
    {
        public DraggableRegion(int width, int height, int x, int y, bool draggable)
        {
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Draggable = draggable;
        }

        public int Width { get; }
        public int Height { get; }
        public int X { get; }
        public int Y { get; }
        public bool Draggable { get; }
    }

    // ---- JavaScript binding -------------------------------------------------------------------

    /// <summary>A JavaScript function the page passed to a bound method.</summary>
    public interface IJavascriptCallback : IDisposable
    {
        long Id { get; }
        bool CanExecute { get; }
        bool IsDisposed { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public class JavascriptResponse
    {
        public string Message { get; set; }
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    /// <summary>Keeps a public method or property of a bound object away from the page.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JavascriptIgnoreAttribute : Attribute
    {
    }

    /// <summary>Keeps a public method of a bound object away from the page (the older name of JavascriptIgnore).</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class BindingExcludeAttribute : Attribute
    {
    }

    /// <summary>Binding options; the stand-in binds JSON arguments itself, so there is nothing to set.</summary>
    public class BindingOptions
    {
    }

    public interface IJavascriptObjectRepository
    {
        /// <summary>Binds <paramref name="objectToBind"/> under <paramref name="name"/>; a name can be bound once.</summary>
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
        bool IsBound(string name);
    }

    // ---- enums ---------------------------------------------------------------------------------

    public enum CefMenuCommand
    {
        NotFound = -1,
        Undo = 110,
        Redo = 111,
        Cut = 112,
        Copy = 113,
        Paste = 114,
        Delete = 115,
        SelectAll = 116,
        UserFirst = 26500,
        UserLast = 28500,
    }

    [Flags]
    public enum ContextMenuEditState
    {
        None = 0,
        CanUndo = 1 << 0,
        CanRedo = 1 << 1,
        CanCut = 1 << 2,
        CanCopy = 1 << 3,
        CanPaste = 1 << 4,
        CanDelete = 1 << 5,
        CanSelectAll = 1 << 6,
        CanTranslate = 1 << 7,
    }

    [Flags]
    public enum ContextMenuType
    {
        None = 0,
        Page = 1 << 0,
        Frame = 1 << 1,
        Link = 1 << 2,
        Media = 1 << 3,
        Selection = 1 << 4,
        Editable = 1 << 5,
    }

    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        MiddleMouseButton = 1 << 5,
        RightMouseButton = 1 << 6,
    }

    public enum CefReturnValue
    {
        Cancel = 0,
        Continue = 1,
        ContinueAsync = 2,
    }

    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        SingletonTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow,
        SaveToDisk,
        OffTheRecord,
        IgnoreAction,
    }

    // ---- event arguments -----------------------------------------------------------------------

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame?.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public class IsBrowserInitializedChangedEventArgs : EventArgs
    {
        public IsBrowserInitializedChangedEventArgs(bool isBrowserInitialized)
        {
            IsBrowserInitialized = isBrowserInitialized;
        }

        public bool IsBrowserInitialized { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; }
        public string Address { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(IBrowser browser, string value)
        {
            Browser = browser;
            Value = value;
        }

        public IBrowser Browser { get; }
        public string Value { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }

        public string Message { get; }
        public string Source { get; }
        public int Line { get; }
    }

    // ---- extension methods ---------------------------------------------------------------------

    public static class WebBrowserExtensions
    {
        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            if (browser == null) throw new ArgumentNullException(nameof(browser));
            return browser.GetBrowser()?.MainFrame;
        }

        /// <summary>Sends <paramref name="script"/> to the main frame without waiting for it.</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            GetMainFrameOrThrow(browser).ExecuteJavaScriptAsync(script);
        }

        /// <summary>Calls the page function <paramref name="methodName"/> with <paramref name="args"/> as JSON values, as CefSharp does.</summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            ExecuteScriptAsync(browser, methodName + "(" + string.Join(", ", System.Linq.Enumerable.Select(args ?? new object[] { null }, CefSharp.WinForms.ChromiumWebBrowser.ToJson)) + ");");
        }

        /// <summary>Sends <paramref name="script"/> to the main frame; the stand-in answers Success with a null Result.</summary>
        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null)
        {
            return GetMainFrameOrThrow(browser).EvaluateScriptAsync(script, timeout: timeout);
        }

        /// <summary>There are no developer tools here; does nothing.</summary>
        public static void ShowDevTools(this IBrowser browser)
        {
        }

        /// <summary>There are no developer tools here; does nothing.</summary>
        public static void CloseDevTools(this IBrowser browser)
        {
        }

        private static IFrame GetMainFrameOrThrow(IWebBrowser browser)
        {
            return GetMainFrame(browser) ?? throw new InvalidOperationException("The browser has no main frame.");
        }
    }
}

namespace CefSharp.Enums
{
    [Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Generic = 4,
        Private = 8,
        Move = 16,
        Delete = 32,
        Every = uint.MaxValue,
    }
}

namespace CefSharp.Structs
{
    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}

namespace CefSharp.Internals
{
    /// <summary>
    /// Keeps the objects bound with <see cref="Register"/> by name (thread-safe). The stand-in's
    /// ChromiumWebBrowser looks them up here when the page (the input line) calls a method.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>(StringComparer.Ordinal);

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (objectToBind == null) throw new ArgumentNullException(nameof(objectToBind));
            lock (objects)
            {
                if (objects.ContainsKey(name))
                {
                    throw new ArgumentException("Object already bound with name:" + name, nameof(name));
                }
                objects.Add(name, objectToBind);
            }
        }

        public bool IsBound(string name)
        {
            lock (objects)
            {
                return name != null && objects.ContainsKey(name);
            }
        }

        /// <summary>The object bound under <paramref name="name"/> (case-sensitive), if any.</summary>
        public bool TryGetObject(string name, out object boundObject)
        {
            lock (objects)
            {
                boundObject = null;
                return name != null && objects.TryGetValue(name, out boundObject);
            }
        }
    }
}
