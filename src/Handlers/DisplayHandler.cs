using System.Collections.Generic;

using CefSharp;
using CefSharp.Structs;

namespace LandaTix.Code.Handlers
{
    /// <summary>
    /// Implement IDisplayHandler - This handles events relating to the display of an IBrowser.
    /// The methods of this class will be called on the CEF UI Thread.
    /// </summary>
    /// <seealso cref="CefSharp.IDisplayHandler" />
    public class DisplayHandler : IDisplayHandler
    {

        /// <summary>
        /// Every display notification is accepted and ignored. Nothing in this handler changes what
        /// the browser does.
        /// </summary>
        public void OnAddressChanged(IWebBrowser chromiumWebBrowser, AddressChangedEventArgs addressChangedArgs)
        {
         
        }

        public bool OnAutoResize(IWebBrowser chromiumWebBrowser, IBrowser browser, Size newSize)
        {
            // Returning false leaves automatic resizing to the default behaviour.
            return false;
        }

        public bool OnConsoleMessage(IWebBrowser chromiumWebBrowser, ConsoleMessageEventArgs consoleMessageArgs)
        {
            // Returning false lets the console message go to its default output.
            return false;
        }

        public void OnFaviconUrlChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IList<string> urls)
        {
        }

        public void OnFullscreenModeChange(IWebBrowser chromiumWebBrowser, IBrowser browser, bool fullscreen)
        {


        }

        public void OnLoadingProgressChange(IWebBrowser chromiumWebBrowser, IBrowser browser, double progress)
        {

        }

        public void OnStatusMessage(IWebBrowser chromiumWebBrowser, StatusMessageEventArgs statusMessageArgs)
        {
        }

        public void OnTitleChanged(IWebBrowser chromiumWebBrowser, TitleChangedEventArgs titleChangedArgs)
        {
        }

        public bool OnTooltipChanged(IWebBrowser chromiumWebBrowser, ref string text)
        {

            //Return true if you've handled this (and don't want the built in ToolTip displayed)
            return false;
        }
    }
}
