/*
 * Sends HTTP requests through HttpWebRequest in two styles that share one multipart body writer
 * and one reply decoder. AdvHttpHelper.GetHtml runs a single request described by an HttpItem and
 * turns every outcome into an HttpResult instead of throwing, including 4xx/5xx replies and
 * failures before any reply. HttpHelper works as a stateful builder: fields and files queue up in
 * its lists, and GetUrl sends them as a GET query or a multipart POST and then empties the lists,
 * with errors recorded in Error and ErrorMsg. MultipartFormData computes the exact body length
 * first and streams file contents from disk while writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiChat.Model.API;

namespace LandaTix.Code.Common
{
    #region 枚举

    /// <summary>
    /// 请求参数的类型
    /// </summary>
    public enum PostDataType
    {
        /// <summary>
        /// Postdata 中的文本，按 PostEncoding 编码后作为请求正文
        /// </summary>
        String,
        /// <summary>
        /// PostFormData 中的表单项，以 multipart/form-data 发送（含文件）
        /// </summary>
        Form
    }

    /// <summary>
    /// 返回结果的类型
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// 回复正文按编码转成文本，放在 HttpResult.Html
        /// </summary>
        String
    }

    #endregion

    #region 请求参数 HttpItem

    /// <summary>
    /// 一次 HTTP 请求的全部参数，交给 AdvHttpHelper.GetHtml 执行
    /// </summary>
    public class HttpItem
    {
        /// <summary>
        /// 请求URL地址
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 请求类型（GET、POST、PUT、DELETE、HEAD），大小写均可，默认 GET
        /// </summary>
        public string Method { get; set; } = "GET";

        /// <summary>
        /// Accept 头（默认值:"application/json, text/javascript, */*; q=0.01"）
        /// </summary>
        public string Accept { get; set; } = "application/json, text/javascript, */*; q=0.01";

        /// <summary>
        /// ContentType 头（默认值:"application/x-www-form-urlencoded; charset=UTF-8"）；
        /// PostDataType 为 Form 时由表单的 boundary 决定，此值不用
        /// </summary>
        public string ContentType { get; set; } = "application/x-www-form-urlencoded; charset=UTF-8";

        /// <summary>
        /// 请求参数的类型，默认 String
        /// </summary>
        public PostDataType PostDataType { get; set; } = PostDataType.String;

        /// <summary>
        /// PostDataType 为 String 时的请求正文；为 null 时发送空正文
        /// </summary>
        public string Postdata { get; set; }

        /// <summary>
        /// PostDataType 为 Form 时的表单项（字段和文件）
        /// </summary>
        public List<FormItem> PostFormData { get; set; }

        /// <summary>
        /// 回复正文的编码；为 null 时取回复 Content-Type 的 charset，没有则用 UTF-8
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// 请求正文（Postdata 及表单字段、文件名）的编码，默认 UTF-8
        /// </summary>
        public Encoding PostEncoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// 返回类型，默认 String
        /// </summary>
        public ResultType ResultType { get; set; } = ResultType.String;

        /// <summary>
        /// 是否自动跟随重定向(301,302)，默认 false：不跟随时 StatusCode 就是 301/302
        /// </summary>
        public bool Allowautoredirect { get; set; }

        /// <summary>
        /// 随请求发送的其它头部
        /// </summary>
        public WebHeaderCollection Header { get; set; } = new WebHeaderCollection();
    }

    /// <summary>
    /// multipart/form-data 表单中的一项
    /// </summary>
    public class FormItem
    {
        /// <summary>
        /// 表单字段名；为空时文件项用 "file"
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 字段的值；IsFile 为 true 时是要上传的文件的完整路径
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 是否文件项
        /// </summary>
        public bool IsFile { get; set; }
    }

    #endregion

    #region 返回结果 HttpResult

    /// <summary>
    /// GetHtml 的返回结果。服务器回了 HTTP 回复（含 4xx/5xx）时是它的状态码和正文；
    /// 请求没发出去或没有回复（连不上、超时、文件读不到等）时 StatusCode 为 0，Html 是出错信息
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 回复的状态码；没有得到回复时为 0
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// 回复正文的文本；没有得到回复时是出错信息
        /// </summary>
        public string Html { get; set; } = string.Empty;

        /// <summary>
        /// 请求的地址
        /// </summary>
        public string ResponseUrl { get; set; }

        /// <summary>
        /// 同 StatusCode
        /// </summary>
        public HttpStatusCode Status { get { return StatusCode; } }

        /// <summary>
        /// 同 Html
        /// </summary>
        public string Result { get { return Html; } }

        /// <summary>
        /// 同 Html
        /// </summary>
        public string ResultString { get { return Html; } }
        /// 状态码的数值 (0 没有回复) 与回复正文，同 StatusCode、Html；hStatusCode 同 StatusCode
        /// </summary>
        public int code { get { return (int)StatusCode; } }
        public string json { get { return Html; } }
        public HttpStatusCode hStatusCode { get { return StatusCode; } }

        /// <summary>
        /// 回复正文转成的 JSON；不是 JSON 时为 null
        /// </summary>
        public object GetResponse() { return JsonToObject<object>(); }

        /// <summary>
        /// 把 Html 当作 JSON 转成 T；不是合法 JSON 或类型不符时返回 default(T)
        /// </summary>
        public T JsonToObject<T>()
        {
            // Only JsonException and its subclasses become default(T), and a null Html is parsed
            // as an empty string. A JSON value of the wrong shape, such as an array when T is
            // JObject, also ends here.
            try
            {
                return JsonConvert.DeserializeObject<T>(Html ?? string.Empty);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }

    #endregion

    #region AdvHttpHelper

    /// <summary>
    /// 按 HttpItem 发出一次请求，结果放在 HttpResult 中，不抛异常。
    /// 代理用 WebRequest.DefaultWebProxy（Config.SetProxy 设置的）
    /// </summary>
    public class AdvHttpHelper
    {
        /// <summary>
        /// 没有得到 HTTP 回复时的状态码
        /// </summary>
        private const HttpStatusCode NoResponse = (HttpStatusCode)0;

        /// <summary>
        /// 根据 HttpItem 发出请求，得到 HttpResult
        /// </summary>
        /// <param name="item">请求参数</param>
        public HttpResult GetHtml(HttpItem item)
        {
            // The steps must run in this order: CreateRequest sets the headers, then WriteBody
            // sets ContentType and ContentLength and opens the request stream, and only then is
            // GetResponse called. Headers can no longer be changed once the request stream is
            // open.
            HttpResult result = new HttpResult();
            // Declared outside the try so the finally block can close whichever response was
            // obtained, either the normal one or the one carried by a WebException.
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = CreateRequest(item);
                WriteBody(request, item);
                response = (HttpWebResponse)request.GetResponse();
                ReadResponse(response, item, result);
            }
            catch (WebException ex)
            {
                // 4xx/5xx 也会抛 WebException，这时带着回复：照样取它的状态码和正文
                response = ex.Response as HttpWebResponse;
                // A WebException without a response means there was no HTTP reply at all (name
                // lookup, connection, timeout and similar), so the result gets status 0 and the
                // exception message.
                if (response != null)
                {
                    // Reading the error body can itself fail; then the reply's status code is kept
                    // and Html holds the read error's message instead of the body.
                    try
                    {
                        ReadResponse(response, item, result);
                    }
                    catch (Exception readEx)
                    {
                        result.StatusCode = response.StatusCode;
                        result.Html = readEx.Message;
                    }
                }
                else
                {
                    result.StatusCode = NoResponse;
                    result.Html = ex.Message;
                }
                // Logged for both the error-reply case and the no-reply case; only the message is
                // logged here, while the catch below logs the full exception text.
                LogHelper.Log("[AdvHttpHelper.GetHtml] " + (item == null ? null : item.URL) + " " + ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure before a reply ends here with status 0, for example a
                // malformed URL, a null item, a restricted header name or an upload file that no
                // longer exists.
                result.StatusCode = NoResponse;
                result.Html = ex.Message;
                LogHelper.Log("[AdvHttpHelper.GetHtml] " + (item == null ? null : item.URL) + " " + ex.ToString());
            }
            finally
            {
                // Closing releases the connection. This also runs on the error path, because the
                // response taken from the WebException is held in the same variable.
                if (response != null)
                    response.Close();
            }
            return result;
        }

        /// <summary>
        /// 建立请求并设置头部
        /// </summary>
        private static HttpWebRequest CreateRequest(HttpItem item)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(item.URL);
            request.Proxy = WebRequest.DefaultWebProxy;
            // The method is trimmed and upper-cased, so " post " becomes "POST"; WriteBody's
            // comparisons with GET and HEAD rely on this.
            request.Method = string.IsNullOrEmpty(item.Method) ? "GET" : item.Method.Trim().ToUpperInvariant();
            request.Accept = item.Accept;
            request.AllowAutoRedirect = item.Allowautoredirect;
            // With automatic decompression the request asks for gzip and deflate, and ReadText
            // receives bytes that are already decompressed.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // Turns off the Expect: 100-continue handshake so a body is sent at once rather than
            // after the server's interim reply. The ServicePoint is shared by requests to the same
            // host, so the setting stays in effect for them too.
            request.ServicePoint.Expect100Continue = false;
            if (item.Header != null)
            {
                // Each header is added as given. Headers that HttpWebRequest only allows through
                // its own properties, such as Content-Type or User-Agent, make Add throw, and
                // GetHtml reports that as a failure with status 0.
                foreach (string key in item.Header.AllKeys)
                {
                    request.Headers.Add(key, item.Header[key]);
                }
            }
            return request;
        }

        /// <summary>
        /// 写请求正文；GET 和 HEAD 不带正文
        /// </summary>
        private static void WriteBody(HttpWebRequest request, HttpItem item)
        {
            // Every other method, DELETE included, always gets a ContentLength, which is 0 when
            // there is nothing to send.
            if (request.Method == "GET" || request.Method == "HEAD")
                return;

            Encoding postEncoding = item.PostEncoding ?? Encoding.UTF8;
            // In Form mode item.ContentType is ignored, because WriteTo sets the multipart content
            // type together with its boundary.
            if (item.PostDataType == PostDataType.Form)
            {
                MultipartFormData form = new MultipartFormData(postEncoding);
                if (item.PostFormData != null)
                {
                    foreach (FormItem formItem in item.PostFormData)
                    {
                        // Null entries are skipped. A field with a null Key is written with an
                        // empty name, and a file entry's file name is taken from the path in
                        // Value.
                        if (formItem == null)
                            continue;
                        // A missing file makes MultipartFormData.AddFile throw
                        // FileNotFoundException before anything is sent.
                        if (formItem.IsFile)
                            form.AddFile(string.IsNullOrEmpty(formItem.Key) ? "file" : formItem.Key, Path.GetFileName(formItem.Value), formItem.Value);
                        else
                            form.AddField(formItem.Key, formItem.Value);
                    }
                }
                // The body is written even with no form items; it then consists only of the
                // closing boundary.
                form.WriteTo(request);
            }
            else
            {
                // Worked example with UTF-8: Postdata "a=1&b=中" is 6 ASCII bytes plus 3 bytes for
                // the CJK character, so ContentLength is 9.
                byte[] data = postEncoding.GetBytes(item.Postdata ?? string.Empty);
                request.ContentType = item.ContentType;
                request.ContentLength = data.Length;
                // An empty body sets ContentLength to 0 and never opens the request stream.
                if (data.Length > 0)
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
        }

        /// <summary>
        /// 读取回复的状态码和正文
        /// </summary>
        private static void ReadResponse(HttpWebResponse response, HttpItem item, HttpResult result)
        {
            result.StatusCode = response.StatusCode;
            // An explicit item.Encoding takes priority over the reply's charset.
            Encoding encoding = item.Encoding ?? GetCharset(response.ContentType);
            result.Html = ReadText(response, encoding);
        }

        /// <summary>
        /// 从 Content-Type 取 charset，没有或不认识时用 UTF-8
        /// </summary>
        internal static Encoding GetCharset(string contentType)
        {
            // Example: for text/html; charset="gbk" the second part starts with charset=,
            // Substring(8) leaves the name with its quotes, and the Trim call strips them.
            if (!string.IsNullOrEmpty(contentType))
            {
                foreach (string part in contentType.Split(';'))
                {
                    string p = part.Trim();
                    if (p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // An unknown name makes GetEncoding throw ArgumentException. It is
                            // ignored so that later parts are still checked, with UTF-8 as the
                            // final fallback.
                            return Encoding.GetEncoding(p.Substring(8).Trim('"', '\'', ' '));
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// 读完回复正文并按 encoding 转成文本
        /// </summary>
        internal static string ReadText(HttpWebResponse response, Encoding encoding)
        {
            // The two-argument StreamReader also detects a byte order mark, which then overrides
            // the given encoding. Disposing the reader closes the response stream.
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }

    #endregion

    #region HttpHelper

    /// <summary>
    /// 逐个添加表单字段和文件后用 GetUrl 发出请求。
    /// 出错时 Error 为 true、ErrorMsg 为原因；WebRequest、WebResponse 由调用方关闭
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// POST 一段 JSON 文本 (不带认证头)
        /// </summary>
        public static HttpResult Post(string url, string json)
        {
            // The JSON text is parsed into an object before HttpModule.HttpPost is called, so
            // invalid JSON throws JsonReaderException from here instead of producing an
            // HttpResult.
            HttpResult result = HttpModule.HttpPost(url, Newtonsoft.Json.JsonConvert.DeserializeObject(json));
            result.ResponseUrl = url;
            return result;
        }

        /// <summary>
        /// GET 一个地址 (不带认证头)，回复的正文；没有 200 回复时为空
        /// </summary>
        public string GET(string url)
        {
            HttpResult result = HttpModule.HttpGet(url);
            // Only exactly 200 passes; a 201 or 204 reply also gives an empty string.
            return result.StatusCode == System.Net.HttpStatusCode.OK ? result.Html : string.Empty;
        }

        /// <summary>
        /// These lists hold the fields and files for the next GetUrl call, and GetUrl always
        /// empties both. In the POST body all fields come before all files, whatever order they
        /// were added in.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> postKeys = new List<KeyValuePair<string, string>>();
        private readonly List<PostFile> postFiles = new List<PostFile>();

        /// <summary>
        /// 2：以 multipart/form-data POST 发送字段和文件；其它值：GET，字段附加在URL后
        /// </summary>
        public int PostMode { get; set; }

        /// <summary>
        /// 超时（秒），默认100
        /// </summary>
        public int Timeout { get; set; } = 100;

        /// <summary>
        /// 是否保持连接，默认 false
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// 上一次 AddPostFile 或 GetUrl 是否出错
        /// </summary>
        public bool Error { get; private set; }

        /// <summary>
        /// 出错原因
        /// </summary>
        public string ErrorMsg { get; private set; }

        /// <summary>
        /// 上一次 GetUrl 的请求
        /// </summary>
        public HttpWebRequest WebRequest { get; private set; }

        /// <summary>
        /// 上一次 GetUrl 的回复
        /// </summary>
        public HttpWebResponse WebResponse { get; private set; }

        /// <summary>
        /// 添加表单字段（null 作空字符串）
        /// </summary>
        public void AddPostKey(string key, string value)
        {
            // A null key is kept as is. In GET mode Uri.EscapeDataString then throws and GetUrl
            // reports the error, while in POST mode the field gets an empty name.
            postKeys.Add(new KeyValuePair<string, string>(key, value ?? string.Empty));
        }

        /// <summary>
        /// 添加文件，发送时读取；文件不存在或读不了时返回 false
        /// </summary>
        /// <param name="name">表单字段名</param>
        /// <param name="path">文件路径</param>
        public bool AddPostFile(string name, string path)
        {
            try
            {
                // The file is only opened and closed to check that it can be read now. Its
                // contents are read again when GetUrl sends, so a file removed in between makes
                // the send fail instead.
                using (FileStream fs = File.OpenRead(path))
                {
                }
            }
            catch (Exception ex)
            {
                // Error and ErrorMsg set here are reset at the start of the next GetUrl, so they
                // must be checked before sending.
                Error = true;
                ErrorMsg = ex.Message;
                return false;
            }
            // Only the path is stored, and the file name is taken from it; for example,
            // C:\docs\a.png gives a.png.
            postFiles.Add(new PostFile { Name = name, FileName = Path.GetFileName(path), Path = path });
            return true;
        }

        /// <summary>
        /// 添加内存中的文件内容；没有内容时返回 false
        /// </summary>
        /// <param name="name">表单字段名</param>
        /// <param name="data">文件内容</param>
        /// <param name="fileName">文件名（可带路径，只取文件名）</param>
        public bool AddPostFile(string name, byte[] data, string fileName)
        {
            // Unlike AddPostFileChunk, this refuses a null or empty array and queues nothing.
            if (data == null || data.Length == 0)
            {
                Error = true;
                ErrorMsg = "文件内容为空";
                return false;
            }
            postFiles.Add(new PostFile { Name = name, FileName = Path.GetFileName(fileName ?? string.Empty), Data = data });
            return true;
        }

        /// <summary>
        /// 添加文件的一个分块
        /// </summary>
        /// <param name="name">表单字段名</param>
        /// <param name="fileName">文件名</param>
        /// <param name="data">分块内容</param>
        public void AddPostFileChunk(string name, string fileName, byte[] data)
        {
            // The file name is used as given, not reduced by Path.GetFileName. Null data becomes
            // an empty array, so the part is still sent as a zero-length file rather than read
            // from a path.
            postFiles.Add(new PostFile { Name = name, FileName = fileName, Data = data ?? new byte[0] });
        }

        /// <summary>
        /// 发出请求，返回回复正文；出错时返回空字符串，Error 为 true。
        /// 发送后已添加的字段和文件清空，可接着添加下一次的
        /// </summary>
        public string GetUrl(string url)
        {
            // Clearing here discards errors left by AddPostFile, so Error after this call reflects
            // only this send.
            Error = false;
            ErrorMsg = null;
            try
            {
                HttpWebRequest request;
                // Only the value 2 selects POST. Any other value, including the default 0, sends a
                // GET; queued files are then not sent but are still cleared.
                if (PostMode == 2)
                {
                    request = CreateRequest(url, "POST");
                    // Field values and part headers are always UTF-8 on this path.
                    MultipartFormData form = new MultipartFormData(Encoding.UTF8);
                    foreach (KeyValuePair<string, string> pair in postKeys)
                    {
                        form.AddField(pair.Key, pair.Value);
                    }
                    foreach (PostFile file in postFiles)
                    {
                        // In-memory data takes priority; otherwise the stored path is read during
                        // WriteTo.
                        if (file.Data != null)
                            form.AddFile(file.Name, file.FileName, file.Data);
                        else
                            form.AddFile(file.Name, file.FileName, file.Path);
                    }
                    form.WriteTo(request);
                }
                else
                {
                    StringBuilder sb = new StringBuilder(url);
                    foreach (KeyValuePair<string, string> pair in postKeys)
                    {
                        sb.Append(sb.ToString().IndexOf('?') < 0 ? '?' : '&');
                        sb.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
                    }
                    request = CreateRequest(sb.ToString(), "GET");
                }

                // The response is kept in WebResponse for the caller; only its body stream is
                // disposed here, through ReadText.
                WebResponse = (HttpWebResponse)request.GetResponse();
                // The reply charset comes only from its Content-Type, falling back to UTF-8; this
                // class has no encoding override.
                return AdvHttpHelper.ReadText(WebResponse, AdvHttpHelper.GetCharset(WebResponse.ContentType));
            }
            catch (WebException ex)
            {
                Error = true;
                ErrorMsg = ex.Message;
                // For an error reply, ErrorMsg becomes the numeric status, its description and the
                // body, e.g. 404 Not Found followed by the page text. If the body cannot be read,
                // the exception message stays.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    WebResponse = response;
                    try
                    {
                        ErrorMsg = (int)response.StatusCode + " " + response.StatusDescription + " " + AdvHttpHelper.ReadText(response, AdvHttpHelper.GetCharset(response.ContentType));
                    }
                    catch (Exception)
                    {
                    }
                }
                // An error reply's body is available only inside ErrorMsg. Error and ErrorMsg are
                // the only way to tell a failure from a 200 reply with an empty body.
                return string.Empty;
            }
            catch (Exception ex)
            {
                Error = true;
                ErrorMsg = ex.Message;
                return string.Empty;
            }
            finally
            {
                // Runs on success and on failure alike, so a failed send must queue its fields and
                // files again before retrying.
                postKeys.Clear();
                postFiles.Clear();
            }
        }

        /// <summary>
        /// 接口调用: GETs the address (a path on Config.ServerURL, or a whole URL) with the login's
        /// headers; the reply's ErrorCode 0 is isSuccess and its Data the data (as JSON text when
        /// T is string).
        /// </summary>
        public APIResult<T> aPIResultCall<T>(string url)
        {
            APIResult<T> result = new APIResult<T>();
            // A URL starting with http, which includes https, is used as is; otherwise it is
            // appended to Config.ServerURL with no separator added. A reply that is not a JSON
            // object yields null here.
            JObject reply = HttpModule.HttpGet_WithAuth(url.StartsWith("http") ? url : Config.ServerURL + url).JsonToObject<JObject>();
            // Without a reply object, the new APIResult is returned untouched.
            if (reply == null) return result;
            // A missing ErrorCode converts to null and counts as failure. A value that cannot be
            // converted to an integer throws out of this method.
            result.isSuccess = (int?)reply["ErrorCode"] == 0;
            JToken data = reply["Data"];
            // A missing Data, or a JSON null, leaves data unset even when isSuccess is true.
            if (data == null || data.Type == JTokenType.Null) return result;
            // For string, the Data token is written back as compact JSON: an object {"a": 1} gives
            // {"a":1}, and a string Data "abc" keeps its quotes. Other types are converted by
            // ToObject, which throws when the shape does not fit.
            result.data = typeof(T) == typeof(string) ? (T)(object)data.ToString(Formatting.None) : data.ToObject<T>();
            return result;
        }

        /// <summary>
        /// 建立请求
        /// </summary>
        private HttpWebRequest CreateRequest(string url, string method)
        {
            // Inside this class the property named WebRequest hides the System.Net type, hence the
            // fully qualified name. The request is stored before it is configured, so it stays
            // available even if a later step fails.
            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
            WebRequest = request;
            request.Proxy = System.Net.WebRequest.DefaultWebProxy;
            request.Method = method;
            request.KeepAlive = KeepAlive;
            // Timeout is in seconds: 100 becomes 100000 ms, both for connecting and for each
            // stream read or write. The multiplication is unchecked, so values above 2147483 wrap
            // to a negative number and the setter throws, which GetUrl reports as an error.
            request.Timeout = Timeout * 1000;
            request.ReadWriteTimeout = Timeout * 1000;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.ServicePoint.Expect100Continue = false;
            return request;
        }

        /// <summary>
        /// 待上传的文件：Data 不为 null 时用它，否则发送时读 Path
        /// </summary>
        private class PostFile
        {
            public string Name;
            public string FileName;
            /// <summary>
            /// Path is read only when Data is null. For files added by path, it is checked once
            /// when added and read again at send time.
            /// </summary>
            public string Path;
            public byte[] Data;
        }
    }

    #endregion

    #region multipart/form-data 正文

    /// <summary>
    /// 拼 multipart/form-data 正文；文件在写出时才从磁盘读，不整块放进内存
    /// </summary>
    internal class MultipartFormData
    {
        private readonly Encoding encoding;
        /// <summary>
        /// Each instance gets a new boundary: the fixed prefix plus 32 hex digits of a GUID, 56
        /// characters in all.
        /// </summary>
        private readonly string boundary = "----LandaTixFormBoundary" + Guid.NewGuid().ToString("N");
        // 每项依次是：头部文本的字节、内容（byte[] 或文件路径）
        private readonly List<object> parts = new List<object>();

        /// <summary>
        /// The encoding is applied to every header and field value; file contents are written as
        /// raw bytes.
        /// </summary>
        public MultipartFormData(Encoding encoding)
        {
            this.encoding = encoding;
        }

        /// <summary>
        /// 添加字段
        /// </summary>
        public void AddField(string name, string value)
        {
            parts.Add(encoding.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n"));
            parts.Add(encoding.GetBytes(value ?? string.Empty));
        }

        /// <summary>
        /// 添加文件（内容在内存中）
        /// </summary>
        public void AddFile(string name, string fileName, byte[] data)
        {
            // Header and content are always added as a pair, which the i += 2 loops in WriteTo
            // depend on.
            parts.Add(FileHeader(name, fileName));
            parts.Add(data);
        }

        /// <summary>
        /// 添加文件（写出时读取 path）
        /// </summary>
        public void AddFile(string name, string fileName, string path)
        {
            // The existence check happens only when the file is added. WriteTo reads its length
            // and contents later, so a file removed in between throws there.
            if (!File.Exists(path))
                throw new FileNotFoundException("上传的文件不存在：" + path, path);
            parts.Add(FileHeader(name, fileName));
            parts.Add(path);
        }

        private byte[] FileHeader(string name, string fileName)
        {
            string contentType;
            try
            {
                // The content type is looked up by file extension: a.png gives image/png, and an
                // unknown extension gives application/octet-stream. A lookup that throws, for
                // example on a null name, also falls back to application/octet-stream.
                contentType = System.Web.MimeMapping.GetMimeMapping(fileName);
            }
            catch (Exception)
            {
                contentType = "application/octet-stream";
            }
            return encoding.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
        }

        /// <summary>
        /// 设置 ContentType、ContentLength 并写出正文
        /// </summary>
        public void WriteTo(HttpWebRequest request)
        {
            byte[] lineBreak = encoding.GetBytes("\r\n");
            byte[] end = encoding.GetBytes("--" + boundary + "--\r\n");

            // Content-Length must be known before writing because buffering is turned off below.
            // Worked example with one field a=1 in UTF-8: the header is 104 bytes (2 for --, 56
            // for the boundary, 2 for CRLF, 38 for the Content-Disposition text up to the opening
            // quote, 1 for a, 1 for the closing quote, 4 for the blank line), then value 1, CRLF 2
            // and closing boundary 62, for a total of 169.
            long length = end.Length;
            for (int i = 0; i < parts.Count; i += 2)
            {
                byte[] data = parts[i + 1] as byte[];
                // File sizes are taken from disk at this point. If a file changes size before it
                // is copied, the bytes written no longer match Content-Length and the request
                // fails.
                length += ((byte[])parts[i]).Length + (data != null ? data.Length : new FileInfo((string)parts[i + 1]).Length) + lineBreak.Length;
            }

            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.ContentLength = length;
            // Without write buffering the body goes straight to the connection instead of being
            // held in memory, which is why ContentLength has to be set first.
            request.AllowWriteStreamBuffering = false;
            using (Stream stream = request.GetRequestStream())
            {
                for (int i = 0; i < parts.Count; i += 2)
                {
                    byte[] header = (byte[])parts[i];
                    stream.Write(header, 0, header.Length);
                    byte[] data = parts[i + 1] as byte[];
                    if (data != null)
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        // Files are opened only here and copied in chunks, so large uploads are
                        // never loaded whole into memory.
                        using (FileStream fs = File.OpenRead((string)parts[i + 1]))
                        {
                            fs.CopyTo(stream);
                        }
                    }
                    // The CRLF closes each part so that the next boundary starts on its own line.
                    stream.Write(lineBreak, 0, lineBreak.Length);
                }
                // The closing boundary ends with --, which marks the end of the multipart body.
                stream.Write(end, 0, end.Length);
            }
        }
    }

    #endregion
}
