// Stand-in for CefSharp (the Chromium renderer cannot run here): the handler interfaces LandaTix
// implements, DefaultRequestHandler and ResourceHandler, with the member signatures of CefSharp 73.
// ChromiumWebBrowser calls the menu handler on a right-click in its page area and the request
// handler for each address it loads; there are no page resources or popups to call the others for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CefSharp.Enums;
using CefSharp.Structs;

namespace CefSharp
{
    public interface IBrowserProcessHandler
    {
        void OnContextInitialized();
        void OnScheduleMessagePumpWork(long delay);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IDisplayHandler
    {
        void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs);
        bool OnAutoResize(IWebBrowser chromiumWebBrowser, IBrowser browser, Size newSize);
        void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs);
        void OnFaviconUrlChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<string> urls);
        void OnFullscreenModeChange(IWebBrowser chromiumWebBrowser, IBrowser browser, bool fullscreen);
        void OnLoadingProgressChange(IWebBrowser chromiumWebBrowser, IBrowser browser, double progress);
        bool OnTooltipChanged(IWebBrowser chromiumWebBrowser, ref string text);
        void OnStatusMessage(IWebBrowser chromiumWebBrowser, StatusMessageEventArgs statusMessageArgs);
        bool OnConsoleMessage(IWebBrowser chromiumWebBrowser, ConsoleMessageEventArgs consoleMessageArgs);
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask);
        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<DraggableRegion> regions);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IExtensionHandler : IDisposable
    {
        void OnExtensionLoadFailed(CefErrorCode errorCode);
        void OnExtensionLoaded(IExtension extension);
        void OnExtensionUnloaded(IExtension extension);
        bool OnBeforeBackgroundBrowser(IExtension extension, string url, IBrowserSettings settings);
        bool OnBeforeBrowser(IExtension extension, IBrowser browser, IBrowser activeBrowser, int index, string url, bool active, IWindowInfo windowInfo, IBrowserSettings settings);
        IBrowser GetActiveBrowser(IExtension extension, IBrowser browser, bool includeIncognito);
        bool CanAccessBrowser(IExtension extension, IBrowser browser, bool includeIncognito, IBrowser targetBrowser);
        bool GetExtensionResource(IExtension extension, IBrowser browser, string file, IGetExtensionResourceCallback callback);
    }

    /// <summary>The request-handler calls LandaTix overrides (see <see cref="Handler.DefaultRequestHandler"/>).</summary>
    public interface IRequestHandler
    {
        /// <summary>
        /// CefSharp's IRequestHandler also declares many other callbacks, such as those for
        /// authentication, certificate errors and responses. This stub declares only these three,
        /// so an implementer here does not need the others.
        /// </summary>
        bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
    }

    public interface IResourceHandlerFactory
    {
        bool HasHandlers { get; }
        /// <summary>
        /// The IResourceHandler returned here declares no members in this stub. CefSharp's version
        /// declares the methods that process the request, give the response headers and read the
        /// body.
        /// </summary>
        IResourceHandler GetResourceHandler(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request);
    }

    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    /// <summary>What a resource handler factory hands back (see <see cref="ResourceHandler"/>).</summary>
    public interface IResourceHandler
    {
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    /// <summary>A resource response held in memory: a stream, its mime type, length and status code.</summary>
    public class ResourceHandler : IResourceHandler
    {
        public const string DefaultMimeType = "text/html";

        /// <summary>
        /// This table covers far fewer extensions than CefSharp's own mime map. GetMimeType
        /// therefore returns application/octet-stream for many extensions the library would name.
        /// </summary>
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" }, { ".htm", "text/html" }, { ".css", "text/css" },
            { ".js", "application/javascript" }, { ".mjs", "application/javascript" },
            { ".json", "application/json" }, { ".map", "application/json" }, { ".xml", "text/xml" },
            { ".txt", "text/plain" }, { ".csv", "text/csv" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" }, { ".bmp", "image/bmp" }, { ".ico", "image/x-icon" },
            { ".svg", "image/svg+xml" }, { ".webp", "image/webp" },
            { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" },
            { ".otf", "font/otf" }, { ".eot", "application/vnd.ms-fontobject" },
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".ogg", "audio/ogg" },
            { ".mp4", "video/mp4" }, { ".webm", "video/webm" },
            { ".pdf", "application/pdf" }, { ".zip", "application/zip" }, { ".wasm", "application/wasm" },
        };

        public ResourceHandler(string mimeType = DefaultMimeType, Stream stream = null, bool autoDisposeStream = false)
        {
            MimeType = string.IsNullOrEmpty(mimeType) ? DefaultMimeType : mimeType;
            Stream = stream;
            AutoDisposeStream = autoDisposeStream;
            StatusCode = 200;
            StatusText = "OK";
        }

        public string MimeType { get; set; }
        public Stream Stream { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public long? ResponseLength { get; set; }
        public bool AutoDisposeStream { get; set; }

        /// <summary>Called to begin the request; the default answers at once with what is set.</summary>
        public virtual bool ProcessRequestAsync(IRequest request, ICallback callback)
        {
            callback?.Continue();
            return true;
        }

        public static ResourceHandler FromByteArray(byte[] data, string mimeType = null)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            return new ResourceHandler(mimeType ?? DefaultMimeType, new MemoryStream(data, false)) { ResponseLength = data.Length };
        }

        /// <summary>
        /// The mime type for a file extension, with or without its leading dot ("png" or ".png");
        /// an unknown or empty extension gives application/octet-stream.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            if (extension == null) throw new ArgumentNullException(nameof(extension));
            if (!extension.StartsWith(".", StringComparison.Ordinal)) extension = "." + extension;
            return MimeTypes.TryGetValue(extension, out var mime) ? mime : "application/octet-stream";
        }
    }
}

namespace CefSharp.Handler
{
    /// <summary>
    /// Base request handler whose methods give CefSharp's default answers: browse and open
    /// normally, and let every resource load continue.
    /// </summary>
    public class DefaultRequestHandler : IRequestHandler
    {
        public virtual bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        public virtual bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        public virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }
    }
}
