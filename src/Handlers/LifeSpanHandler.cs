/*
 * Implements CefSharp's ILifeSpanHandler so that no pop-up ever gets its own browser: every pop-up
 * request is cancelled, and its URL, when there is one, is opened through CheckData.OpenBrowser.
 */
using CefSharp;
using LandaTix.Code.Common;

namespace LandaTix.Code.Handlers
{
    /// <summary>
    /// Pop-up windows the page opens go to the system's browser instead of a new browser window.
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            // An empty target URL is simply dropped.
            if (!string.IsNullOrEmpty(targetUrl))
                CheckData.OpenBrowser(targetUrl);
            // Returning true cancels the pop-up; newBrowser stays null.
            return true;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // False lets the browser close normally.
            return false;
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
