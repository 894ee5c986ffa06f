/*
 * Translates chat text by trying a Baidu HTTP endpoint first and calling GoogleTranslateV2 when
 * Baidu is skipped or returns nothing. TextTranslate is the public entry point: it maps the
 * language codes, takes the least-used Baidu credential, signs the request with an MD5 digest and
 * reads the first result. A background path runs alongside it. AddToQueue collects messages, and a
 * timer started in the static constructor hands one message at a time to a worker task, which
 * translates it and reports back through AppGlobal. All state is static and shared, and the queue
 * and timer exist only when the account permission check passes.
 */
using LandaTix.Code.Enums;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// The class has only static members, so the static constructor below runs once, on first
    /// access to any of them.
    /// </summary>
    public class Translate
    {
        #region 字段

        /// <summary>
        /// Running count of characters that were translated successfully; it goes back to 0 once it
        /// passes 500.
        /// </summary>
        private static int CharCount = 0;

        private static CookieContainer cookie;

        private static string TKK;
        private static DateTime ExpiredTime;
        /// <summary>
        /// Credential pool that GetBaiduApp fills on first use and also locks on. Each entry's
        /// count grows by one per request.
        /// </summary>
        private static List<BaiduAppItem> BaiduApps;

        /// <summary>
        /// 计时器
        /// </summary>
        private static Timer _TaskTimer;

        /// <summary>
        /// 翻译队列
        /// </summary>
        private static Queue<MessageItem> _TaskQueue;

        /// <summary>
        /// 队列锁
        /// </summary>
        private static object queueLock;

        /// <summary>
        /// Set by the worker task while it handles a message, so that later timer ticks do not
        /// start another task.
        /// </summary>
        private static bool isRunning;

        #endregion

        #region 方法

        /// <summary>
        /// 整合的接口（强制执行）
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TextTranslate(string text, string from, string to)
        {
            string result;
            string translateText = string.Empty;

            try
            {
                //先判断文本长度
                if (text.Length > Config.TranslateText_Length_Max)
                    text = text.Substring(0, Config.TranslateText_Length_Max);

                //语言处理
                string b = BaiduSupportLng(from);
                // Codes without a mapping pass through unchanged, so Baidu is tried whenever both
                // codes are non-empty. A null code stays null and skips Baidu.
                string c = BaiduSupportLng(to);

                #region 百度翻译
                bool requireTransalte = true;
                if (!string.IsNullOrEmpty(b) && !string.IsNullOrEmpty(c))
                {
                    translateText = BaiDuTranslate(text, b, c);
                    // A null or empty Baidu result, including one caused by a caught request
                    // error, sends the text to the fallback method.
                    requireTransalte = string.IsNullOrEmpty(translateText);
                }
                #endregion

                #region 谷歌翻译
                if (requireTransalte)
                    translateText = GoogleTranslateV2(text, from, to);
                #endregion

                if (!string.IsNullOrEmpty(translateText))
                {
                    //简易的流量统计
                    CharCount += text.Length;

                    // The counter only wraps. With 480 already counted, a 30-character text gives
                    // 510, which is reset to 0.
                    if (CharCount > 500)
                        CharCount = 0;
                }

                result = translateText;
            }
            catch (Exception ex)
            {
                LogHelper.Log("TextTranslate：" + ex.ToString());
                // Any failure, including one from the length check, gives the caller null instead
                // of an exception.
                result = null;
            }

            return result;
        }

        #region 谷歌翻译

        /// <summary>
        /// 从谷歌翻译文本（V2）
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GoogleTranslateV2(string text, string fromLanguage, string toLanguage)
        {
            string result;

            try
            {
                string translateText = string.Empty;

                result = translateText;
            }
            catch (Exception ex)
            {
                ExpiredTime = DateTime.MinValue;

                LogHelper.Log("谷歌翻译发生错误：" + ex.ToString());
                result = null;
            }

            return result;
        }
        #endregion

        #region 百度翻译

        /// <summary>
        /// 将langCode 转换为百度可用
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        private static string BaiduSupportLng(string lng)
        {
            string tempLng = lng;

            // Maps the app's language codes to Baidu's own codes. For example, "zh-TW" becomes
            // "cht" and "ja" becomes "jp", while an unlisted code such as "es" is returned as
            // given.
            switch (lng)
            {
                case "auto":
                    tempLng = "auto";
                    break;

                case "en":
                    tempLng = "en";
                    break;

                case "zh-CN":
                    tempLng = "zh";
                    break;

                case "zh-TW":
                    tempLng = "cht";
                    break;

                case "vi":
                    tempLng = "vie";
                    break;

                case "ko":
                    tempLng = "kor";
                    break;

                case "ja":
                    tempLng = "jp";
                    break;

                case "fr":
                    tempLng = "fra";
                    break;

                case "ms":
                    tempLng = "may";
                    break;

                case "th":
                    tempLng = "th";
                    break;

                case "ru":
                    tempLng = "ru";
                    break;

                case "pt":
                    tempLng = "pt";
                    break;

                case "de":
                    tempLng = "de";
                    break;

                case "tr":
                    tempLng = "tr";
                    break;
            }

            return tempLng;
        }

        /// <summary>
        /// 使用百度翻译
        /// </summary>
        /// <param name="text"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string BaiDuTranslate(string text, string from, string to)
        {
            string targetText = null;

            try
            {
                string dst = string.Empty;
                // Each call takes a credential pair and raises its usage count before the request
                // is sent, so failed requests still count toward balancing.
                Tuple<string, string> baiduApp = GetBaiduApp();

                string appid = baiduApp.Item1;
                Random rd = new Random();
                // The salt is a random number from 0 to 99999. The same salt goes into both the
                // signature and the query string, so the two must stay in step.
                string salt = rd.Next(100000).ToString();
                string secretkey = baiduApp.Item2;
                // The signature is the lowercase hex MD5 of app id, raw text, salt and key joined
                // in that order. The text is URL-encoded only in the query string below.
                string sign = EncryptString(appid + text + salt + secretkey);
                string url = LandaTix.Res.Editon.TranslateServer;
                url += "?q=" + HttpUtility.UrlEncode(text);
                url += "&from=" + from;
                url += "&to=" + to;
                url += "&appid=" + appid;
                url += "&salt=" + salt;
                url += "&sign=" + sign;

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                // All parameters travel in the query string; the POST has no body, so its length
                // is given as 0 (Mono sends no Content-Length for an unwritten body otherwise).
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentLength = 0;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";

                httpWebRequest.UserAgent = null;

                // The timeout is in milliseconds. A reply slower than 6 seconds throws, is logged,
                // and yields null, so the caller falls back.
                httpWebRequest.Timeout = 6000;

                string body = string.Empty;

                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8"));
                    body = streamReader.ReadToEnd();
                    streamReader.Close();
                    responseStream.Close();
                }

                if (!string.IsNullOrEmpty(body))
                {
                    var jo = JsonConvert.DeserializeObject<JObject>(body);
                    // Only the first entry of trans_result is read. A reply without trans_result,
                    // such as an error object, returns null without a log entry.
                    if (jo["trans_result"] != null && jo["trans_result"].Count() > 0)
                    {
                        targetText = jo["trans_result"][0]["dst"].ToString();
                        dst = jo["from"].ToString();
                    }
                }
                else
                {
                    LogHelper.Log("百度翻译哪出错了：" + body);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("百度翻译哪出错了：" + ex.ToString());
            }

            return targetText;
        }

        /// <summary>
        /// 生成MD5摘要
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string EncryptString(string str)
        {
            string result;

            // Produces a 32-character lowercase hex string, because the "x2" format writes each of
            // the 16 digest bytes as two digits.
            MD5 md5 = MD5.Create();
            //将字符编码为一个字节序列
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            //创建一个新的Stringbuilder收集字节
            StringBuilder sb = new StringBuilder();


            //遍历每个字符串格式
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }


            result = sb.ToString();
            return result;
        }

        /// <summary>
        /// 获取使用次数最少的百度翻译APP
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Tuple<string, string> GetBaiduApp()
        {
            string appid = string.Empty;
            string secretkey = string.Empty;

            // The lock serializes the first-use fill and the count update, so concurrent callers
            // cannot add the entries twice or lose an increment.
            lock (BaiduApps)
            {
                //初始化APP
                if (BaiduApps.Count == 0)
                {
                    BaiduApps.Add(new BaiduAppItem() { appid = "BAIDU_APP_ID_1", secretkey = "BAIDU_SECRET_KEY_1", count = 0 });
                    BaiduApps.Add(new BaiduAppItem() { appid = "BAIDU_APP_ID_2", secretkey = "BAIDU_SECRET_KEY_2", count = 0 });
                    BaiduApps.Add(new BaiduAppItem() { appid = "BAIDU_APP_ID_3", secretkey = "BAIDU_SECRET_KEY_3", count = 0 });
                }

                // OrderBy is stable, so ties go to the earliest entry. Counts 0,0,0 pick the first
                // app, then 1,0,0 pick the second, which gives a round robin while all requests go
                // through here. Nothing in this class resets the counts.
                BaiduAppItem app = BaiduApps.OrderBy(x => x.count).FirstOrDefault();
                appid = app.appid;
                secretkey = app.secretkey;

                // Looks the chosen entry up again by app id; with distinct ids this is the same
                // object as app.
                BaiduAppItem tApp = BaiduApps.Find(x => x.appid == appid);
                tApp.count += 1;
            }

            return Tuple.Create(appid, secretkey);
        }
        #endregion

        #region 消息队列

        /// <summary>
        /// 添加一条消息到翻译队列
        /// </summary>
        /// <param name="item"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddToQueue(MessageItem item)
        {
            // The setting is read on every call, so switching auto-translate off takes effect with
            // the next message that is added.
            lock (queueLock)
            {
                var translateDisabled = Config.GetLocalSettingValue<int>(GlobalString.TRANSLATE_CONFIG_KEY_AUTO_TRANSLATE) == 0;

                // When the setting is 0, the incoming item is dropped and any pending items are
                // discarded as well.
                if (translateDisabled)
                {
                    //未开启自动翻译时，清除队列中的旧翻译任务
                    if (_TaskQueue != null && _TaskQueue.Count > 0)
                    {
                        _TaskQueue.Clear();
                    }
                }
                else
                {
                    //入队
                    if (_TaskQueue != null && !_TaskQueue.Contains(item))
                    {
                        // Items that Queue.Contains already finds are not queued twice. If the
                        // permission check failed, the queue is null and nothing is stored.
                        _TaskQueue.Enqueue(item);
                    }
                }
            }
        }

        /// <summary>
        /// 从队列里拿出一条消息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MessageItem GetMessageItem()
        {
            MessageItem item = null;

            lock (queueLock)
            {
                if (_TaskQueue != null && _TaskQueue.Count > 0)
                {
                    // The item is removed under the same lock as AddToQueue, so a Clear there
                    // cannot interleave with this Dequeue.
                    item = _TaskQueue.Dequeue();
                }
            }

            return item;
        }
        #endregion

        #region 计时器

        /// <summary>
        /// 静态初始化
        /// </summary>
        static Translate()
        {
            CharCount = 0;

            cookie = null;

            TKK = string.Empty;

            ExpiredTime = DateTime.MinValue;
            BaiduApps = new List<BaiduAppItem>();

            _TaskTimer = null;
            _TaskQueue = null;
            queueLock = new object();

            isRunning = false;

            // Without the k32 account permission the constructor stops here and leaves the queue
            // and timer null. That makes AddToQueue and TimerProc do nothing, while TextTranslate
            // still works.
            bool hasPermission = PermissionHelper.CheckAccountPermission(Config.AccountPermission, EnumAccountPermission.k32);
            if (!hasPermission)
            {
                return;
            }

            _TaskQueue = new Queue<MessageItem>();

            //初始化计时器
            _TaskTimer = new Timer(new TimerCallback(TimerProc));
            // A due time of 0 runs the first tick at once. After that a tick comes every 2000 ms,
            // so at most one message starts every 2 seconds.
            _TaskTimer.Change(0, 2000);
        }

        /// <summary>
        /// 翻译任务
        /// </summary>
        /// <param name="state"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TimerProc(object state)
        {
            try
            {
                if (_TaskQueue != null)
                {
                    //如果没有任务或正在翻译，则返回
                    if (_TaskQueue.Count == 0 || isRunning)
                    {
                        // A tick returns without doing anything when the queue is empty or the
                        // worker flag is still set by an earlier task.
                        return;
                    }

                    Task.Factory.StartNew(() =>
                    {
                        // Marks the worker as busy. The finally block clears the flag even when
                        // deserializing or translating throws.
                        isRunning = true;

                        try
                        {
                            MessageItem messageItem = GetMessageItem();

                            if (messageItem != null)
                            {
                                // messageItem.content must hold JSON for a TextMessage. Its inner
                                // content is HTML, which is reduced to plain text before
                                // translation.
                                TextMessage sourceItem = JsonConvert.DeserializeObject<TextMessage>(messageItem.content);
                                if (sourceItem != null)
                                {
                                    string sourceMsg = CheckData.HtmlToText(sourceItem.content);
                                    string from = "auto";
                                    // The source language is always auto-detected and the target
                                    // comes from the local setting. With "zh-CN", Baidu receives
                                    // from=auto and to=zh.
                                    string to = Config.GetLocalSettingValue<string>(GlobalString.TRANSLATE_CONFIG_KEY_FROM);

                                    string translate = TextTranslate(sourceMsg, from, to);
                                    // translate is null when both providers fail, and the item is
                                    // still passed to AutoTranslateCompleted.
                                    messageItem.translate = translate;

                                    AppGlobal.AutoTranslateCompleted(messageItem);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("翻译助手发生错误，错误描述如下：" + ex.ToString());
                        }
                        finally
                        {
                            isRunning = false;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures in the tick itself; errors inside the task are logged
                // by the task's own catch.
                LogHelper.Log("翻译助手发生错误，错误描述如下：" + ex.ToString());
            }
        }

        #endregion

        #endregion
    }
}
