/*
 * Sends background images under /AVATAR/Common/BK/ and files under /upload/ on the configured
 * server to CustomResourceHandler. Every other request gets null, which leaves it to the default
 * loader.
 */
using CefSharp;
using System;
using System.Text.RegularExpressions;

namespace LandaTix.Code.Handlers
{
    public class ResourceHandlerFactory : IResourceHandlerFactory
    {
        bool IResourceHandlerFactory.HasHandlers
        {
            // Returning true makes the engine ask GetResourceHandler about every request.
            get { return true; }
        }

        private bool IsTargetURL(string url, String reg)
        {
            return Regex.IsMatch(url, @"^https?://" + reg + @"?.*?");
        }

        IResourceHandler IResourceHandlerFactory.GetResourceHandler(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request)
        {
            var url = (String)request.Url;

            // IndexOf finds this path anywhere in the URL, while the upload check below requires
            // the URL to start with its prefix.
            if (url.IndexOf(Config.ServerURL + "/AVATAR/Common/BK/") > -1)
            {
                return new CustomResourceHandler(url);
            }
            else
            {
                bool isDown = url.StartsWith(Config.ServerURL + "/upload/");
                if (isDown)
                {
                    return new CustomResourceHandler(url);
                }
            }
            return null;
        }
    }
}
