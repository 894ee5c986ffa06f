/*
 * Two blocking HTTP helpers: a HEAD request that reads a remote file's size, and a multipart POST
 * that uploads a byte buffer with optional form fields. Both catch any exception, log it with the
 * url, and return a neutral result (0, or Code 0 with empty Data) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Mi.Util
{
    /// <summary>
    /// HTTP 工具: multipart uploads to an outside address and the size of a remote file.
    /// </summary>
    public static class HttpUtil
    {
        public class UploadResult
        {
            public int Code { get; set; }
            public string Data { get; set; }
        }

        /// <summary>
        /// The size the server gives for the file at url (HEAD); 0 when it has none.
        /// </summary>
        public static long GetRemoteFileLength(string url)
        {
            try
            {
                // A url starting with "/" is relative to Config.ServerURL, so "/a.png" becomes
                // ServerURL + "/a.png"; any other string is used as the full address.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.StartsWith("/") ? LandaTix.Code.Config.ServerURL + url : url);
                request.Method = "HEAD";
                request.Timeout = 15000;
                // ContentLength is -1 when the reply has no length, and Math.Max turns that into
                // 0.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK ? Math.Max(response.ContentLength, 0) : 0;
            }
            catch (Exception ex)
            {
                LandaTix.Code.Common.LogHelper.Log("GetRemoteFileLength:" + url, ex.ToString());
                return 0;
            }
        }

        public static UploadResult HttpUploadFileForeign(string url, byte[] buffer, string fileName, IDictionary<string, string> fields)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    if (fields != null)
                        foreach (var f in fields) content.Add(new StringContent(f.Value), f.Key);
                    content.Add(new ByteArrayContent(buffer), "file", fileName);
                    // .Result blocks until the reply arrives, within the 30-second timeout. Code
                    // is the HTTP status, so an error status still returns the server's body.
                    HttpResponseMessage response = client.PostAsync(url, content).Result;
                    return new UploadResult { Code = (int)response.StatusCode, Data = response.Content.ReadAsStringAsync().Result };
                }
            }
            catch (Exception ex)
            {
                LandaTix.Code.Common.LogHelper.Log("HttpUploadFileForeign:" + url, ex.ToString());
                return new UploadResult { Code = 0, Data = string.Empty };
            }
        }
    }
}
