using System;
using CefSharp;

namespace LandaTix.Code.Handlers
{
    /// <summary>
    /// ExtensionHandler
    /// </summary>
    public class ExtensionHandler : IExtensionHandler, IDisposable
    {
        /// <summary>
        /// CanAccessBrowser is called when an extension needs to access a browser. 
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="browser">browser the requesting browser, will be <see langword="null" /> if there is no such browser.</param>
        /// <param name="includeIncognito">
        /// includeIncognito will be <see langword="true" /> if the
        /// extension is running in "split" mode
        /// </param>
        /// <param name="targetBrowser">targetBrowser the browser being examined.</param>
        /// <returns>Returns true if the extension can access the browser.</returns>
        public bool CanAccessBrowser(IExtension extension, IBrowser browser, bool includeIncognito, IBrowser targetBrowser)
        {
            // This always returns false, so no extension is given access to any browser.
            return false;
        }

        /// <summary>
        /// The handler holds no resources, so there is nothing to release here.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// OnGetActiveBrowser is called when an extension API (e.g. chrome.tabs.query)
        /// requests information about the active browser. 
        /// This should only be called on the UI thread.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="browser">browser the browser hosting the extension.</param>
        /// <param name="includeIncognito">
        /// includeIncognito will be <see langword="true" /> if the
        /// extension is running in "split" mode
        /// </param>
        /// <returns>
        /// Return the underlying IBrowser so that the
        /// caller can examine the |last_committed_url| or |first_committed_url|.
        /// </returns>
        public IBrowser GetActiveBrowser(IExtension extension, IBrowser browser, bool includeIncognito)
        {
            // No active browser is ever reported to extension APIs that ask for one.
            return null;
        }

        /// <summary>
        /// Called when an extension is loading a resource such as an iframe. The |file| parameter will contain the
        /// resource path    within the extension root directory.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="browser">browser can be <see langword="null" />.</param>
        /// <param name="file">file contains the resource file.</param>
        /// <param name="callback">callback the callback used to execute/cancel this request.</param>
        /// <returns>
        /// Return true if the resource will be available otherwise return false
        /// </returns>
        public bool GetExtensionResource(IExtension extension, IBrowser browser, string file, IGetExtensionResourceCallback callback)
        {
            // Returning false means this handler never supplies an extension resource. The
            // callback is not used.
            return false;
        }

        /// <summary>
        /// OnBeforeBackgroundBrowser is called prior to creation of the background page for
        /// |extension|. Return false to allow default creation behavior or true to
        /// cancel creation.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="url">
        /// url will contain the URL being requested, which may or may
        /// not be one you'd like default behavior for.
        /// </param>
        /// <param name="settings">settings are the unpopulated IBrowserSettings.</param>
        /// <returns>
        /// Return false to allow default creation behavior or true to
        /// cancel creation.
        /// </returns>
        public bool OnBeforeBackgroundBrowser(IExtension extension, string url, IBrowserSettings settings)
        {
            // Returning false keeps the default creation of the extension's background page.
            return false;
        }

        /// <summary>
        /// OnBeforeBrowser will be called after the browser created by the extension
        /// (e.g. by chrome.windows.create or chrome.tabs.create) has been created, but
        /// before it is loaded with the contents of |url|.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="browser">browser can be <see langword="null" />.</param>
        /// <param name="activeBrowser">appears to be missing usage in CEF currently.</param>
        /// <param name="index">The index.</param>
        /// <param name="url">url the URL being loaded into the tab/window.</param>
        /// <param name="active">
        /// True if the platform view for the tab/window is
        /// active
        /// </param>
        /// <param name="windowInfo">windowInfo the default window options for the created browser.</param>
        /// <param name="settings">settings are the unpopulated IBrowserSettings for the new browser.</param>
        /// <returns>
        /// Return false to use the default CefWindowInfo.
        /// Return true to use a user provided window info.
        /// </returns>
        public bool OnBeforeBrowser(IExtension extension, IBrowser browser, IBrowser activeBrowser, int index, string url, bool active, IWindowInfo windowInfo, IBrowserSettings settings)
        {
            // Returning false keeps the default window info for browsers that extensions create.
            return false;
        }

        /// <summary>
        /// Called when an extension has loaded.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void OnExtensionLoaded(IExtension extension)
        {

        }

        /// <summary>
        /// Called when an extension fails to load.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public void OnExtensionLoadFailed(CefErrorCode errorCode)
        {

        }

        /// <summary>
        /// Called when an extension has unloaded.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void OnExtensionUnloaded(IExtension extension)
        {

        }
    }
}
