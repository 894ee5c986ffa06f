/*
 * Adds account and session headers to requests for the configured server's /Server path and
 * cancels any resource whose URL is not absolute. It also blocks links that would open from a tab
 * into a new tab or window.
 */
using CefSharp;
using CefSharp.Handler;
using System.Collections.Specialized;
using System;

namespace LandaTix.Code.Handlers
{
    public class RequestHandler : DefaultRequestHandler
    {
        public override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect);
        }

        public override CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            Uri uri;
            // A URL that does not parse as absolute is cancelled below and never loaded.
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out uri))
            {
                // The ordinal prefix test also matches paths such as /ServerFiles, since nothing
                // requires a slash after /Server.
                if (request.Url.StartsWith(Config.ServerURL + "/Server", StringComparison.Ordinal))
                {
                    NameValueCollection nv = request.Headers;

                    nv["ChatterID"] = Config.AccountID.ToString();
                    nv["Sid"] = Config.SID;
                    nv["OperatorID"] = Config.OperatorID.ToString();

                    // The edited collection is written back through the setter so that the
                    // outgoing request carries the new headers.
                    request.Headers = nv;
                }

                return CefReturnValue.Continue;
            }
            return CefReturnValue.Cancel;
        }

        public override bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Returning true cancels the navigation, so a middle-click or Ctrl-click on a link
            // opens nothing.
            return true;
        }
    }
}
