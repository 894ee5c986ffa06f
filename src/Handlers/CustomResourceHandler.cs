/*
 * Serves browser requests for a CefSharp ResourceHandler. ProcessRequestAsync hands the work to a
 * thread-pool task and returns at once. In that task, a URL containing Config.EmbeddedDomain is
 * read from an assembly's resources; any other URL is downloaded by RemoteResource. Each path sets
 * ResponseLength, MimeType, StatusCode and Stream before calling callback.Continue.
 */
using CefSharp;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.Handlers
{
    public partial class CustomResourceHandler : CefSharp.ResourceHandler
    {
        /// <summary>
        /// 本地请求，通过CustomResourceHandler获得资源
        /// 外链请求，直接下载
        /// </summary>
        public override bool ProcessRequestAsync(CefSharp.IRequest request, CefSharp.ICallback callback)
        {
            bool result = false;
            // When requestURL is null or empty, this returns false and the callback is never used.
            if (!string.IsNullOrEmpty(requestURL))
            {
                Task.Run(() =>
                {
                    // The using block disposes callback once the task ends, after Continue has
                    // been called.
                    using (callback)
                    {
                        // Contains matches the domain anywhere in the URL, including in a query
                        // string.
                        if (requestURL.Contains(Config.EmbeddedDomain))
                        {
                            //read from exe
                            var assembly = SchemeHelper.GetSchemeAssembley();
                            var data = CefUtil.GetAssemblyResources(requestURL, assembly);
                            // When no resource is found, Continue is still called, but Stream and
                            // StatusCode are left unset.
                            if (data != null)
                            {
                                string mimeType = data.mimeType;
                                // A MemoryStream built over a byte array starts at position 0, so
                                // it needs no rewind.
                                System.IO.MemoryStream cacheStream = new System.IO.MemoryStream(data.data);
                                ResponseLength = cacheStream.Length;
                                // A null or empty MIME type falls back to text/plain; for example,
                                // an empty mimeType becomes text/plain.
                                MimeType = (mimeType == null || mimeType ==""?"text/plain":mimeType);
                                StatusCode = (int)HttpStatusCode.OK;
                                Stream = cacheStream;
                            }

                            callback.Continue();
                        }
                        else
                        {
                            //mp4视频无节点直接下载
                            RemoteResource(callback);
                        }
                    }
                });
                // Returning true means the response comes later, through callback.Continue.
                result = true;
            }

            return result;
        }
        
        private void RemoteResource(ICallback callback)
        {
            // Clearing Stream first means a failed download never serves a stream left from
            // earlier.
            Stream = null;
            try
            {
                System.IO.MemoryStream cacheStream = new System.IO.MemoryStream();
                string mimeType= string.Empty;
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(requestURL);
                // GetResponse blocks the task thread and throws WebException on non-success HTTP
                // statuses, so a remote 500 ends as 404 below.
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)webRequest.GetResponse())
                {
                    mimeType = response.ContentType;
                    using (var stream = response.GetResponseStream())
                    {
                        stream.CopyTo(cacheStream);
                    }
                    response.Close();
                }
                // CopyTo leaves the position at the end, so without this rewind the response would
                // read zero bytes.
                cacheStream.Position = 0;
                ResponseLength = cacheStream.Length;
                MimeType = (mimeType == null || mimeType ==""?"text/plain":mimeType);
                StatusCode = (int)HttpStatusCode.OK;
                this.Stream = cacheStream;
                callback.Continue();
            }
            catch(Exception)
            {
                // Any failure in creating, sending or reading the request becomes 404, with a null
                // Stream.
                StatusCode = (int)HttpStatusCode.NotFound;
                callback.Continue();
            }
        }
    }
}
