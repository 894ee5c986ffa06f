/*
 * Wraps the client's outgoing HTTP calls. It covers JSON posts through AdvHttpHelper and HttpItem,
 * form and multipart posts through HttpHelper, a block-by-block file upload, two reachability
 * checks and a remote action log. The HttpItem methods hand back the HttpResult from GetHtml as it
 * is. The HttpHelper methods return the response body as a string, or the sentinel "error" when
 * the helper flags a failed request, and "fileerror" when a file cannot be attached. Most
 * HttpHelper calls send OperatorID, UUID and act fields read from Config, while Http_Auth_Post
 * sends AccountID, UUID and OperatorID as headers. AddLog is built on the first HttpGetData
 * overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using LandaTix.Code.Common;
using LandaTix.Code.Enums;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code
{
    /// <summary>
    /// Only static methods. Each call creates its own helper object, so calls share no state except
    /// the values read from Config.
    /// </summary>
    public class RequestCommon
    {
        #region 请求图灵机器人（HttpItem 方式）
        /// <summary>
        /// 请求URL
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="data">请求参数</param>
        public static HttpResult Http_Post_Url(string url, JObject data)
        {
            AdvHttpHelper http = null;
            HttpItem item = null;
            HttpResult result = null;

            // A new AdvHttpHelper is used per call. The HttpResult is returned without any status
            // check, so the caller must inspect it for failures.
            http = new AdvHttpHelper();
            //设置HttpItem类  
            HttpItem hi = new HttpItem()
            {
                //请求类型 (支持 GET 、 POST 、 PUT 、 DELETE 、 HEAD 标准类型的请求)
                Method = "POST",
                //请求URL地址  
                URL = url,
                //请求参数的类型，如果是None自动以Form表单的方式格式化参数  
                PostDataType = PostDataType.String,
                //请求参数的设置 （注意：PostDataType是String时，这里添加的参数会Append至请求URL后）  
                Postdata = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None),
                //Accept (默认值:"application/json, text/javascript, */*; q=0.01")
                Accept = "text/html, application/xhtml+xml, */*",
                //ContentType头，标示请求参数的类型 (默认值:"application/x-www-form-urlencoded; charset=UTF-8")
                ContentType = "text/html",
                //返回类型
                ResultType = ResultType.String,
                //是否自动重定向(301,302) 若自动重定向 StatusCode将出现301  
                Allowautoredirect = false,
                //编码格式(utf-8,gb2312,gbk)
                Encoding = Encoding.UTF8,
                //当PostDataType是String时指定 postData 的数据编码，默认为 UTF8
                PostEncoding = Encoding.UTF8
            };
            //  
            item = hi;
            //得到请求的HttpResult
            result = http.GetHtml(item);
            return result;
        }
        #endregion

        #region 请求 POST（HttpItem 方式）
        /// <summary>
        /// 请求 POST（HttpItem 方式）
        /// </summary>
        /// <param name="cmd">请求命令</param>
        public static HttpResult Http_Post(string cmd, JObject data)
        {
            AdvHttpHelper http = null;
            HttpItem item = null;
            HttpResult result = null;

            // Builds the same request as Http_Post_Url but derives the URL from the server base.
            // For example, cmd "GetList" targets Config.ServerURL followed by "/api/Data/GetList".
            http = new AdvHttpHelper();
            //设置HttpItem类  
            HttpItem hi = new HttpItem()
            {
                //请求类型 (支持 GET 、 POST 、 PUT 、 DELETE 、 HEAD 标准类型的请求)
                Method = "POST",
                //请求URL地址  
                URL = Config.ServerURL + "/api/Data/" + cmd,
                //请求参数的类型，如果是None自动以Form表单的方式格式化参数  
                PostDataType = PostDataType.String,
                //请求参数的设置 （注意：PostDataType是String时，这里添加的参数会Append至请求URL后）  
                Postdata = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None),
                //Accept (默认值:"application/json, text/javascript, */*; q=0.01")
                Accept = "text/html, application/xhtml+xml, */*",
                //ContentType头，标示请求参数的类型 (默认值:"application/x-www-form-urlencoded; charset=UTF-8")
                ContentType = "text/html",
                //返回类型
                ResultType = ResultType.String,
                //是否自动重定向(301,302) 若自动重定向 StatusCode将出现301  
                Allowautoredirect = false,
                //编码格式(utf-8,gb2312,gbk)
                Encoding = Encoding.UTF8,
                //当PostDataType是String时指定 postData 的数据编码，默认为 UTF8
                PostEncoding = Encoding.UTF8
            };
            //  
            item = hi;
            //得到请求的HttpResult
            result = http.GetHtml(item);
            return result;
        }
        #endregion

        #region HTTP 验证请求（HttpItem 方式）
        /// <summary>
        /// HTTP 请求（HttpItem 方式）
        /// </summary>
        public static HttpResult Http_Auth_Post(string cmd, JObject data = null)
        {
            AdvHttpHelper http = null;
            HttpItem item = null;
            HttpResult result = null;

            http = new AdvHttpHelper();
            //设置HttpItem类  
            HttpItem hi = new HttpItem()
            {
                //请求类型 (支持 GET 、 POST 、 PUT 、 DELETE 、 HEAD 标准类型的请求)
                Method = "POST",
                //请求URL地址  
                URL = Config.ServerURL + "/api/Data/" + cmd,
                //请求参数的类型，如果是None自动以Form表单的方式格式化参数  
                PostDataType = PostDataType.String,
                //Accept (默认值:"application/json, text/javascript, */*; q=0.01")
                Accept = "text/html, application/xhtml+xml, */*",
                //ContentType头，标示请求参数的类型 (默认值:"application/x-www-form-urlencoded; charset=UTF-8")
                ContentType = "text/html",
                //返回类型
                ResultType = ResultType.String,
                //是否自动重定向(301,302) 若自动重定向 StatusCode将出现301  
                Allowautoredirect = false,
                //编码格式(utf-8,gb2312,gbk)
                Encoding = Encoding.UTF8,
                //当PostDataType是String时指定 postData 的数据编码，默认为 UTF8
                PostEncoding = Encoding.UTF8
            };
            // The body is filled only when data is given. Leaving it unset here differs from
            // Http_Post, which would post the literal null for a null object.
            if (data != null)
                hi.Postdata = JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);
            //  
            item = hi;
            //Header验证
            WebHeaderCollection whc = new WebHeaderCollection();
            //Header头部
            whc.Add("AccountID", Config.AccountID.ToString());
            // The authentication values travel as request headers, not body fields. AccountID and
            // OperatorID are converted with ToString, and UUID is sent as stored in Config.
            whc.Add("UUID", Config.UUID);
            whc.Add("OperatorID", Config.OperatorID.ToString());
            //验证
            item.Header = whc;
            //得到请求的HttpResult
            result = http.GetHtml(item);
            return result;
        }
        #endregion

        #region 请求 Auth（POST FORM 方式）
        /// <summary>
        /// 请求URL
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="formdata">请求参数</param>
        public static HttpResult Http_Auth_FormPost_Url(string url, System.Collections.Generic.List<FormItem> formdata)
        {
            // Unlike the JSON methods, this one sets no ContentType and uses PostDataType.Form.
            // The list of FormItem entries supplies the body instead of Postdata.
            AdvHttpHelper http = new AdvHttpHelper();
            //设置HttpItem类  
            HttpItem hi = new HttpItem()
            {
                //请求URL地址  
                URL = url,
                //请求类型 (支持 GET 、 POST 、 PUT 、 DELETE 、 HEAD 标准类型的请求)
                Method = "POST",
                //请求参数的类型，如果是None自动以Form表单的方式格式化参数  
                PostDataType = PostDataType.Form,
                //Accept (默认值:"application/json, text/javascript, */*; q=0.01")
                Accept = "text/html, application/xhtml+xml, */*",
                //返回类型
                ResultType = ResultType.String,
                //是否自动重定向(301,302) 若自动重定向 StatusCode将出现30
                Allowautoredirect = false,
                //编码格式(utf-8,gb2312,gbk)
                Encoding = Encoding.UTF8,
                //当PostDataType是String时指定 postData 的数据编码，默认为 UTF8
                PostEncoding = Encoding.UTF8
            };
            // The form items are assigned after the initializer. The list is passed by reference,
            // so the caller should not change it before GetHtml runs.
            hi.PostFormData = formdata;
            //  
            return http.GetHtml(hi);
        }
        #endregion

        #region HTTP请求（GET、POST数据上传、文件上传）
        #region HTTPGet请求
        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpGetData(string url, string act, Dictionary<string, string> dicData = null)
        {
            // Plain field post. OperatorID, UUID and act are always added first, then every
            // dictionary pair, and no file is attached.
            string strResult = string.Empty;
            // HttpHelper
            HttpHelper hh = new HttpHelper();
            try
            {
                // PostMode 2 and Timeout 30 are the same values the other HttpGetData overloads
                // use, so requests behave alike across them.
                hh.PostMode = 2;
                hh.Timeout = 30;
                hh.AddPostKey("OperatorID", Config.OperatorID.ToString());
                hh.AddPostKey("UUID", Config.UUID);
                hh.AddPostKey("act", act);
                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        // A null dictionary value is sent as an empty string. Some sibling
                        // overloads pass values through unchanged.
                        hh.AddPostKey(pair.Key, pair.Value == null ? string.Empty : pair.Value);
                    }
                }
                strResult = hh.GetUrl(url);
                // When the helper reports an error, the body from GetUrl is discarded. The caller
                // gets "error" and the helper's message goes to the log.
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                // The finally block runs on every exit, including early returns and exceptions,
                // which propagate to the caller after cleanup. It closes the response and aborts
                // the request so the connection is released.
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region HTTPPost上传
        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpGetData(string url, string act, string uploadfile, Dictionary<string, string> dicData = null)
        {
            string strResult = string.Empty;
            // HttpHelper
            HttpHelper hh = new HttpHelper();
            try
            {
                hh.PostMode = 2;
                hh.Timeout = 30;
                hh.AddPostKey("OperatorID", Config.OperatorID.ToString());
                hh.AddPostKey("UUID", Config.UUID);
                hh.AddPostKey("act", act);
                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        hh.AddPostKey(pair.Key, pair.Value);
                    }
                }
                // A file is attached only when a path is given. If AddPostFile fails, "fileerror"
                // is returned before any request is sent, and the finally block still runs.
                if (!string.IsNullOrEmpty(uploadfile))
                {
                    var ok = hh.AddPostFile("file", uploadfile);
                    if (!ok)
                    {
                        strResult = "fileerror";
                        LogHelper.Log("[AddPostFile：]" + hh.ErrorMsg);
                        return strResult;
                    }
                }
                strResult = hh.GetUrl(url);
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region HTTP Chunked文件上传
        /// <summary>
        /// HttpChunked请求
        /// </summary>
        public static string HttpChunkSendFile(string url, string act, string uploadfile, Dictionary<string, string> dicData = null)
        {
            string strResult = string.Empty;
            // HttpHelper
            HttpHelper hh = new HttpHelper();
            try
            {
                hh.PostMode = 2;
                // The longer timeout and KeepAlive apply to the whole series of block requests
                // that reuse this one helper.
                hh.Timeout = 60;
                hh.KeepAlive = true;
                //Hash值（32）
                string fileHsah = FileHelper.GetMD5Hash(uploadfile).ToLower();
                //编号
                string resNO = System.Guid.NewGuid().ToString("n");
                //文件名（512）
                FileInfo info = new FileInfo(uploadfile);
                //文件大小（12）
                long fileLen = info.Length;
                //上传结果返回
                JObject jResult = null;
                //已传递分块
                int blockHasSend = 0;
                //SDK块大小（假设512K）
                int blockSizeSdk = 524288;
                //文件大小（SDK）分块总数
                int blockCountSdk = FileHelper.GetBlockCount(uploadfile, blockSizeSdk);
                // Sends one request per block, counting blockHasSend from zero. For example, if
                // GetBlockCount returns 3, blocks 0, 1 and 2 are sent in order. If the server
                // reports reqStatus true on block 1, its Return value is returned and block 2 is
                // never sent.
                while (blockHasSend < blockCountSdk)
                {
                    // Before each block, the previous iteration's response is closed and its
                    // request aborted. Then the full set of fields is added again for the new
                    // request.
                    hh.AddPostKey("Content-Range", "");
                    if (hh.WebResponse != null)
                        hh.WebResponse.Close();
                    if (hh.WebRequest != null)
                        hh.WebRequest.Abort();
                    hh.AddPostKey("OperatorID", Config.OperatorID.ToString());
                    hh.AddPostKey("UUID", Config.UUID);
                    hh.AddPostKey("act", act);
                    if (dicData != null)
                    {
                        foreach (KeyValuePair<string, string> pair in dicData)
                        {
                            hh.AddPostKey(pair.Key, pair.Value);
                        }
                    }
                    // These fields let the receiver tie each block to its upload. They give the
                    // shared resNO and hash, the total length, the block count, the index of this
                    // block and the block size of 524288 bytes (512 KiB).
                    hh.AddPostKey("resNO", resNO);
                    hh.AddPostKey("fileHsah", fileHsah);
                    hh.AddPostKey("fileLen", fileLen.ToString());

                    hh.AddPostKey("blockCountSdk", blockCountSdk.ToString());
                    hh.AddPostKey("blockHasSend", blockHasSend.ToString());
                    hh.AddPostKey("blockSizeSdk", blockSizeSdk.ToString());
                    // ReadBlock receives the block size and the current index, so block n is the
                    // slice the server is told about through blockHasSend.
                    hh.AddPostFileChunk("file", info.Name, FileHelper.ReadBlock(uploadfile, blockSizeSdk, blockHasSend));
                    strResult = hh.GetUrl(url);
                    if (hh.Error)
                    {
                        strResult = "error";
                        LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                        return strResult;
                    }
                    // File上传返回
                    jResult = JsonConvert.DeserializeObject(strResult) as JObject;
                    // A true reqStatus ends the upload early with the server's Return value.
                    // Otherwise the loop moves on, and after the last block the method returns
                    // that block's raw response body.
                    if (CheckData.Check_Bool(jResult["reqStatus"]))
                    {
                        strResult = CheckData.Check_String(jResult["Return"]);
                        return strResult;
                    }
                    blockHasSend++;
                }
            }
            finally
            {
                if (hh.WebResponse != null) hh.WebResponse.Close();
                if (hh.WebRequest != null) hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region HTTPPost上传
        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpGetData(string url, string act, byte[] lcFile, string uploadfile, Dictionary<string, string> dicData = null)
        {
            string strResult = string.Empty;
            // HttpHelper
            HttpHelper hh = new HttpHelper();
            try
            {
                hh.PostMode = 2;
                hh.Timeout = 30;
                hh.AddPostKey("OperatorID", Config.OperatorID.ToString());
                hh.AddPostKey("UUID", Config.UUID);
                hh.AddPostKey("act", act);
                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        hh.AddPostKey(pair.Key, pair.Value);
                    }
                }
                // This overload takes the file as bytes. uploadfile is passed along with the
                // bytes, and nothing is attached when the array is null or empty.
                if (lcFile != null && lcFile.Length > 0)
                {
                    var ok = hh.AddPostFile("file", lcFile, uploadfile);
                    if (!ok)
                    {
                        strResult = "fileerror";
                        LogHelper.Log("[AddPostFile：]" + hh.ErrorMsg);
                        return strResult;
                    }
                }
                strResult = hh.GetUrl(url);
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region Http请求
        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpGetData(string url, string act, Dictionary<string, string> dicData, string uploadfile = "", string parameter = "")
        {
            string strResult = string.Empty;
            // HttpHelper
            HttpHelper hh = new HttpHelper();
            try
            {
                hh.PostMode = 2;
                hh.Timeout = 30;
                hh.AddPostKey("OperatorID", Config.OperatorID.ToString());
                hh.AddPostKey("UUID", Config.UUID);
                hh.AddPostKey("act", act);
                // The parameter field is added only when non-empty. Unlike the first overload,
                // dicData has no default and must be passed, though it may be null.
                if (!string.IsNullOrEmpty(parameter))
                {
                    hh.AddPostKey("parameter", parameter);
                }
                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        hh.AddPostKey(pair.Key, pair.Value);
                    }
                }
                if (!string.IsNullOrEmpty(uploadfile))
                {
                    var ok = hh.AddPostFile("file", uploadfile);
                    if (!ok)
                    {
                        strResult = "fileerror";
                        LogHelper.Log("[AddPostFile：]" + hh.ErrorMsg);
                        return strResult;
                    }
                }
                strResult = hh.GetUrl(url);
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region Http非标准请求
        /// <summary>
        /// Http非标请求
        /// </summary>
        public static string HttpGet(string url, string act, Dictionary<string, string> dicData = null, string uploadfile = "")
        {
            string strResult = string.Empty;
            // Unlike HttpGetData, no OperatorID or UUID fields are added, so only act, the
            // dictionary pairs and an optional file are sent.
            HttpHelper hh = new HttpHelper();
            try
            {
                hh.PostMode = 2;
                hh.Timeout = 30;
                hh.AddPostKey("act", act);
                if (dicData != null)
                {
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        hh.AddPostKey(pair.Key, pair.Value == null ? string.Empty : pair.Value);
                    }
                }
                if (!string.IsNullOrEmpty(uploadfile))
                {
                    var ok = hh.AddPostFile("file", uploadfile);
                    if (!ok)
                    {
                        strResult = "fileerror";
                        LogHelper.Log("[AddPostFile：]" + hh.ErrorMsg);
                        return strResult;
                    }
                }
                strResult = hh.GetUrl(url);
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion

        #region HTTP GET 非标准请求
        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpGet(string url, Dictionary<string, string> dicData = null)
        {
            string strResult = string.Empty;
            HttpHelper hh = new HttpHelper();
            try
            {
                // PostMode and Timeout are set only when fields are supplied. With a null
                // dictionary the helper keeps its own defaults.
                if (dicData != null)
                {
                    hh.PostMode = 2;
                    hh.Timeout = 30;
                    foreach (KeyValuePair<string, string> pair in dicData)
                    {
                        hh.AddPostKey(pair.Key, pair.Value == null ? string.Empty : pair.Value);
                    }
                }
                strResult = hh.GetUrl(url);
                if (hh.Error)
                {
                    strResult = "error";
                    LogHelper.Log("[Http请求失败：]" + hh.ErrorMsg);
                    return strResult;
                }
            }
            finally
            {
                if (hh.WebResponse != null)
                    hh.WebResponse.Close();
                if (hh.WebRequest != null)
                    hh.WebRequest.Abort();
            }
            return strResult;
        }
        #endregion
        #endregion

        #region 测试站点URL
        /// <summary>
        /// 测试站点URL
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool TestPageURL(string url, string prefix = null)
        {
            HttpWebRequest objRequest = null;
            HttpWebResponse objResponse = null;

            try
            {
                // Strips a leading prefix before requesting. For example, prefix "abc" with url
                // "abcdef" requests "def". If url is shorter than prefix, Substring throws, the
                // general catch logs it and the result is false.
                if (string.IsNullOrEmpty(prefix) == false && string.Compare(prefix, url.Substring(0, prefix.Length)) == 0)
                {
                    url = url.Substring(prefix.Length);
                }

                objRequest = (HttpWebRequest)WebRequest.Create(url);
                objRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64; rv:41.0) Gecko/20100101 Firefox/41.0";
                objRequest.Method = "GET";
                // Timeout is in milliseconds here, so the check gives up after five seconds.
                objRequest.Timeout = 5000;

                objResponse = (HttpWebResponse)objRequest.GetResponse();

                // Only statuses 200, 301 and 302 count as reachable. Any other status leaves the
                // switch and falls through to return false.
                switch ((int)objResponse.StatusCode)
                {
                    case 200:
                    case 301:
                    case 302:
                        return true;
                }
            }
            catch (WebException ex)
            {
                // For WebException only the Status enum value is logged, not the message.
                LogHelper.Log("[页面打开出错]" + ex.Status.ToString());
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[页面打开出错]" + ex.Message);
            }
            finally
            {
                if (objResponse != null) objResponse.Close();
                if (objRequest != null) objRequest.Abort();
            }

            return false;
        }
        #endregion

        #region 测试机器人URL
        /// <summary>
        /// 测试机器人URL
        /// </summary>
        /// <param name="apiurl">图灵机器人URL</param>
        public static bool TestRobotApiURL(string apiurl)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[操作出错]" + ex.Message);
            }

            return false;
        }
        #endregion

        #region 测试机器人ApiKey
        /// <summary>
        /// 测试机器人ApiKey
        /// </summary>
        /// <param name="apikey">机器人ApiKey</param>
        public static bool TestTuringRobotApiKey(string apikey)
        {
            try
            {
                #region 配置
                // An empty or null key returns false without sending any request.
                if (string.IsNullOrEmpty(apikey))
                {
                    return false;
                }
                //在线测试
                string test = "test" + "/test?key=" + apikey + "&info=" + Guid.NewGuid().ToString("n") + "&userid=RequestCommon";
                HttpWebRequest postRequest = (HttpWebRequest)WebRequest.Create("http://openapi.tuling123.com/openapi/");
                //设置HttpWebRequest相关属性
                postRequest.Method = "POST";
                postRequest.Timeout = 5000;
                postRequest.ContentType = "application/x-www-form-urlencoded";
                //输入文件、账号等post数据
                byte[] data = System.Text.Encoding.UTF8.GetBytes(test);
                // ContentLength is taken from the UTF-8 byte count, not the character count, so it
                // matches what is written to the stream.
                postRequest.ContentLength = data.Length;
                using (Stream outputStream = postRequest.GetRequestStream())
                {
                    outputStream.Write(data, 0, data.Length);
                    outputStream.Close();
                }

                //发送请求并获取相应回应数据
                HttpWebResponse response = (HttpWebResponse)postRequest.GetResponse();
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        //直到request.GetResponse()程序才开始向目标网页发送Post请求
                        string result = sr.ReadToEnd();
                        sr.Close();
                        JObject _jResult = JsonConvert.DeserializeObject(result) as JObject;
                        // Reads the nested code value. If the reply has no "intent" object, the
                        // second index throws and the catch below returns false.
                        int code = CheckData.Check_Int(_jResult["intent"]["code"]);

                        // The listed codes are treated as rejection: the reply is logged and the
                        // key is reported invalid. Any other code returns true.
                        switch (code)
                        {
                            case 4000:
                            case 4001:
                            case 4002:
                            case 4003:
                            case 4005:
                            case 4007:
                            case 6000:
                            case 4100:
                            case 4200:
                            case 4300:
                            case 4400:
                            case 4500:
                                LogHelper.Log("出错信息：" + code + " " + result);
                                return false;
                            default:
                                return true;
                        }
                    }
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[操作出错]" + ex.Message);
            }

            return false;
        }
        #endregion

        #region 添加日志

        #region 添加日志
        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="module">模块</param>
        /// <param name="kind">操作类型</param>
        /// <param name="sub">操作内容</param>
        /// <param name="description">描述</param>
        /// <param name="other">其他</param>
        public static bool AddLog(EnumActionModule module, EnumActionKind kind, EnumActionSub sub, string description = null, string other = null)
        {
            bool ret = false;

            try
            {
                // module, kind and sub are always sent as the integer values of their enums.
                // description and other are omitted when null or empty.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("module", ((int)module).ToString());
                dic.Add("kind", ((int)kind).ToString());
                dic.Add("sub", ((int)sub).ToString());
                if (!string.IsNullOrEmpty(description))
                {
                    dic.Add("description", description);
                }
                if (!string.IsNullOrEmpty(other))
                {
                    dic.Add("other", other);
                }

                // AccountID and a tick count go in the query string. For example, two calls made a
                // moment apart produce different t values and so different URLs.
                string url = Config.ServerURL + "/api/Data/AddLogAsync?AccountID=" + Config.AccountID.ToString() + "&t=" + DateTime.Now.Ticks.ToString();

                // Three arguments with a dictionary resolve to the first HttpGetData overload. The
                // five-parameter one would need its defaults filled in. That overload adds
                // OperatorID, UUID and act and turns null values into empty strings.
                string strResult = HttpGetData(url, "AddLogASync", dic);

                // Only the "error" sentinel is screened here. A body that is not JSON makes the
                // indexing below throw, and the catch logs it and leaves ret false.
                if (strResult != "error")
                {
                    JObject _jResult = JsonConvert.DeserializeObject(strResult) as JObject;
                    bool status = CheckData.Check_Bool(_jResult["status"]);
                    // ret becomes true only when the reply's status field reads false. Otherwise
                    // the whole reply is logged and false is returned.
                    if (!status)
                    {
                        ret = true;
                    }
                    else
                    {
                        LogHelper.Log("[记录日志]" + strResult);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[记录日志]" + ex.ToString());
            }

            return ret;
        }
        #endregion

        #endregion
    }
}
