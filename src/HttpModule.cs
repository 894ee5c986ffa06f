/*
 * Wraps an HTTP helper in static request methods. Each one builds a fresh request description with
 * UTF-8 encoding, a string result and redirects turned off. It sends that request through GetHtml
 * and returns the result unchanged. The _WithAuth variants add three headers read from Config at
 * the moment of the call: account ID, SID and operator ID. Config must therefore be populated
 * before they run. JSON posts serialize the payload with Json.NET, while the form post sends a
 * FormItem list, which the image upload builds from a JSON string's path field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using System.Web;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using System.Security.Cryptography.X509Certificates;
using LandaTix.Properties;

namespace LandaTix.Code
{
    public static class HttpModule
    {
        /// <summary>
        /// Post JSON Data
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static HttpResult HttpPost(string url, object data = null)
        {
            // A new helper is created for every call, so nothing set on one request's helper
            // object carries into the next request.
            AdvHttpHelper http = new AdvHttpHelper();
            // Postdata is empty when data is null; otherwise it is compact JSON, so new { id = 5 }
            // is sent as {"id":5}. With Allowautoredirect false, a redirect response is returned
            // to the caller as is instead of being followed.
            HttpItem item = new HttpItem()
            {
                URL = url,                              //URL     
                Method = "post",
                PostDataType = PostDataType.String,
                Postdata = data == null ? string.Empty : JsonConvert.SerializeObject(data, Formatting.None),  //Data send
                Accept = "text/html, application/xhtml+xml, */*",
                ContentType = "application/json",
                ResultType = ResultType.String,
                Allowautoredirect = false,
                Encoding = Encoding.UTF8,
                PostEncoding = Encoding.UTF8
            };

            // The result is passed back without any status check, so callers must inspect it
            // themselves.
            HttpResult result = http.GetHtml(item);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static HttpResult HttpPost_WithAuth(string url, object data = null)
        {
            AdvHttpHelper http = new AdvHttpHelper();
            // Identical to HttpPost except for the Header block, whose values are read from Config
            // on every call, so a change to Config applies to the next request.
            HttpItem item = new HttpItem()
            {
                URL = url,                              //URL     
                Method = "post",
                PostDataType = PostDataType.String,
                Postdata = data == null ? string.Empty : JsonConvert.SerializeObject(data, Formatting.None),  //Data send
                Accept = "text/html, application/xhtml+xml, */*",
                ContentType = "application/json",
                ResultType = ResultType.String,
                Allowautoredirect = false,
                Encoding = Encoding.UTF8,
                PostEncoding = Encoding.UTF8,
                Header = new WebHeaderCollection()
                {
                    {RequestParams.AccountID,Config.AccountID.ToString()},
                    {RequestParams.SID,Config.SID},
                    {RequestParams.OperatorID,Config.OperatorID.ToString()},
                }
            };

            HttpResult result = http.GetHtml(item);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static HttpResult HttpFormPost_WithAuth(string url,List<FormItem> formdata)
        {
            AdvHttpHelper http = new AdvHttpHelper();
            // No ContentType or Postdata is set here. The body comes from PostFormData, and
            // PostDataType.Form tells the helper to build it from that list.
            HttpItem item = new HttpItem()
            {
                URL = url,                              //URL     
                Method = "post",
                PostDataType = PostDataType.Form,
                Accept = "text/html, application/xhtml+xml, */*",
                ResultType = ResultType.String,
                Allowautoredirect = false,
                Encoding = Encoding.UTF8,
                PostEncoding = Encoding.UTF8,
                Header = new WebHeaderCollection()
                {
                    {RequestParams.AccountID,Config.AccountID.ToString()},
                    {RequestParams.SID,Config.SID},
                    {RequestParams.OperatorID,Config.OperatorID.ToString()},
                }
            };
            // The list is assigned after the initializer and passed as given; its items decide
            // which fields and files make up the form body.
            item.PostFormData = formdata;
            
            HttpResult result = http.GetHtml(item);
            return result; 
        }

        /// <summary>
        /// 上传图片: the page's {path} (a local image) form-posted as the file
        /// </summary>
        public static HttpResult HttpUploadAmtImg(string url, string json)
        {
            // JObject.Parse throws on malformed JSON. A missing "path" key gives a null token to
            // Check_String. For example, {"path":"C:\\img\\a.png"} yields C:\img\a.png.
            string path = CheckData.Check_String(Newtonsoft.Json.Linq.JObject.Parse(json)["path"]);
            // The path travels as a single form field named "file", and IsFile marks it for upload
            // as file content rather than as plain text.
            return HttpFormPost_WithAuth(url, new List<FormItem> { new FormItem { Key = "file", Value = path, IsFile = true } });
        }

        /// <summary>
        /// HttpGet
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static HttpResult HttpGet(string url)
        {
            AdvHttpHelper http = new AdvHttpHelper();
            // A GET carries no body, so no PostDataType, ContentType or PostEncoding is set.
            HttpItem item = new HttpItem()
            {
                URL = url,            //URL     
                Method = "get",
                Accept = "text/html, application/xhtml+xml, */*",
                Allowautoredirect = false,
                Encoding = Encoding.UTF8,
                ResultType = ResultType.String
            };

            HttpResult result = http.GetHtml(item);

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static HttpResult HttpGet_WithAuth(string url)
        {
            AdvHttpHelper http = new AdvHttpHelper();

            // Carries the same three Config-based headers as the authenticated posts, so both
            // kinds of request identify the same account and operator.
            HttpItem item = new HttpItem()
            {
                URL = url,            //URL     
                Method = "get",
                Accept = "text/html, application/xhtml+xml, */*",
                Allowautoredirect = false,
                Encoding = Encoding.UTF8,
                ResultType = ResultType.String,
                Header = new WebHeaderCollection()
                {
                    {RequestParams.AccountID,Config.AccountID.ToString()},
                    {RequestParams.SID,Config.SID},
                    {RequestParams.OperatorID,Config.OperatorID.ToString()},
                }
            };

            // As with every method here, the helper's result is returned directly without being
            // examined.
            HttpResult result = http.GetHtml(item);

            return result;
        }
    }
}
