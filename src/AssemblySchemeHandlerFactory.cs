using System;
using System.Collections.Generic;
using System.Reflection;
using CefSharp;

namespace LandaTix.Code
{
    /// <summary>
    /// <see cref="ISchemeHandlerFactory"/> implementation.
    /// Attempts to load resources from an embedded <see cref="Assembly"/>
    /// </summary>
    public class AssemblySchemeHandlerFactory : ISchemeHandlerFactory
    {
        private readonly Assembly resourceAssembly;
        private string requestUrl;
        /// <summary>
        /// Keyed by the full request URL, query string included, so the same file requested with
        /// different queries is cached once per URL. This class never removes entries.
        /// </summary>
        internal readonly Dictionary<string, WebResource> webResources;

        public Dictionary<string, WebResource> WebResources => webResources;
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblySchemeHandlerFactory"/> class.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public AssemblySchemeHandlerFactory(Assembly assembly)
        {
            resourceAssembly = assembly;
            requestUrl = null;
            webResources = new Dictionary<string, WebResource>();
        }
        /// <summary>
        /// Will attempt to load the needed resouce from Embedded resources in a pre-specified assembly.
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="frame"></param>
        /// <param name="schemeName"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            var uri = new Uri(request.Url);
            var fileName = uri.AbsolutePath;
            requestUrl = request.Url;

            if (fileName.Length > 1 && fileName[0] == '/')
            {
                fileName = fileName.Substring(1);
            }
          
            //优先查询缓存
            WebResource contents = null;
            // A cache hit is answered without touching the assembly again.
            var hasContents = WebResources.ContainsKey(requestUrl);
            if (hasContents)
            {
                contents = WebResources[requestUrl];
                return ResourceHandler.FromByteArray(contents.data, contents.mimeType);
            }
            // The full request URL, not the trimmed path, is what gets looked up in the assembly.
            contents = CefUtil.GetAssemblyResources(requestUrl, resourceAssembly);
            if (contents != null)
            {
                // Only found resources are cached, so a missing one is looked up again on every
                // request.
                WebResources[requestUrl] = contents;
                return ResourceHandler.FromByteArray(contents.data, contents.mimeType);
            }
            Console.WriteLine("期望的链接" + "http://127.0.0.1:12222"+requestUrl);
            // A null handler means nothing serves this request.
            return null;
        }
    }
}
