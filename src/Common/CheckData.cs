using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 数据检查与转换: reads JSON values and plain objects leniently (a missing or unreadable value
    /// gives the type's empty value) and copies values onto models.
    /// </summary>
    public class CheckData
    {
        private static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static object Plain(object obj)
        {
            JValue jv = obj as JValue;
            if (jv != null)
                return jv.Value;
            JToken jt = obj as JToken;
            if (jt != null)
                return jt.ToString(Formatting.None);
            return obj;
        }

        /// <summary>
        /// 去除HTML标签 (JSMain.WorkOrderExport.cs): the text without its tags, entities decoded; with
        /// keepLineBreaks a br or a closing p becomes a new line first. Null gives an empty string.
        /// </summary>
        public static string ClearHtmlTags(string html, bool keepLineBreaks)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            if (keepLineBreaks)
                html = Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            return HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        }

        public static string Check_String(object obj)
        {
            object v = Plain(obj);
            if (v == null || v == DBNull.Value)
                return string.Empty;
            if (v is DateTime)
                return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
            return Convert.ToString(v);
        }

        public static long Check_Long(object obj)
        {
            object v = Plain(obj);
            if (v == null || v == DBNull.Value)
                return 0;
            if (v is bool)
                return (bool)v ? 1 : 0;
            long l;
            if (long.TryParse(Convert.ToString(v).Trim(), out l))
                return l;
            double d;
            if (double.TryParse(Convert.ToString(v).Trim(), out d))
                return (long)d;
            return 0;
        }

        public static int Check_Int(object obj)
        {
            return (int)Check_Long(obj);
        }

        /// <summary>
        /// true, "true" and any non-zero number are true; everything else is false.
        /// </summary>
        public static bool Check_Bool(object obj)
        {
            object v = Plain(obj);
            if (v == null || v == DBNull.Value)
                return false;
            if (v is bool)
                return (bool)v;
            string s = Convert.ToString(v).Trim();
            bool b;
            if (bool.TryParse(s, out b))
                return b;
            return Check_Long(s) != 0;
        }

        /// <summary>
        /// Unix time in milliseconds, as the pages and the server count it.
        /// </summary>
        public static long GetTimeStamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - UnixStart).TotalMilliseconds;
        }

        public static DateTime ConvertToTime(long timestamp)
        {
            return UnixStart.AddMilliseconds(timestamp).ToLocalTime();
        }

        public static string HtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            string text = Regex.Replace(html, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return HttpUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Text the filter/translation service takes: not blank, and no longer than it translates
        /// (a longer text would come back cut short).
        /// </summary>
        public static bool SupportTranslate(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && text.Length <= Config.TranslateText_Length_Max;
        }

        public static T ConvertToModel<T>(Dictionary<string, object> dic)
        {
            return JObject.FromObject(dic).ToObject<T>();
        }

        /// <summary>
        /// Sets each named property (names match case-insensitively) to its value, converted to the
        /// property's type; names the model does not have are skipped.
        /// </summary>
        public static void ModifyModel<T>(T item, Dictionary<string, object> dic)
        {
            if (item == null || dic == null)
                return;
            foreach (KeyValuePair<string, object> kv in dic)
            {
                PropertyInfo p = item.GetType().GetProperty(kv.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null || !p.CanWrite)
                    continue;
                object value = kv.Value == null ? null : JToken.FromObject(kv.Value).ToObject(p.PropertyType);
                p.SetValue(item, value, null);
            }
        }

        /// <summary>
        /// Copies the values that obj (a model, a dictionary or JSON) holds onto item.
        /// </summary>
        public static void MergeModel<T>(T item, object obj)
        {
            if (item == null || obj == null)
                return;
            JObject jo = obj as JObject ?? (obj is string ? JObject.Parse((string)obj) : JObject.FromObject(obj));
            JsonConvert.PopulateObject(jo.ToString(Formatting.None), item);
        }

        public static T RowToModel<T>(DataRow row) where T : new()
        {
            T item = new T();
            foreach (DataColumn col in row.Table.Columns)
            {
                PropertyInfo p = typeof(T).GetProperty(col.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p == null || !p.CanWrite || row[col] == DBNull.Value)
                    continue;
                p.SetValue(item, JToken.FromObject(row[col]).ToObject(p.PropertyType), null);
            }
            return item;
        }

        /// <summary>
        /// A hotkey saved as "modifiers|key" (e.g. "3|65") as the page shows it ("Alt+Ctrl+A"); an
        /// empty or unreadable value gives an empty string.
        /// </summary>
        public static string HotKeyString(string hotkey)
        {
            string[] parts = (hotkey ?? string.Empty).Split('|');
            if (parts.Length < 2 || Check_Int(parts[1]) <= 0)
                return string.Empty;
            int mod = Check_Int(parts[0]);
            string text = string.Empty;
            if ((mod & 1) != 0) text += "Alt+";
            if ((mod & 2) != 0) text += "Ctrl+";
            if ((mod & 4) != 0) text += "Shift+";
            if ((mod & 8) != 0) text += "Win+";
            return text + ((System.Windows.Forms.Keys)Check_Int(parts[1])).ToString();
        }

        /// <summary>
        /// Opens the address in the system's browser.
        /// </summary>
        public static void OpenBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.Log("OpenBrowser:" + url + " " + ex.ToString());
            }
        }

        /// <summary>
        /// 是否图片扩展名 (".jpg" …, any case)
        /// </summary>
        public static bool IsImage(string extension)
        {
            return Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, (extension ?? "").ToLower()) >= 0;
        }

        /// <summary>
        /// 是否MP4扩展名
        /// </summary>
        public static bool IsMP4(string extension)
        {
            return string.Equals(extension, ".mp4", StringComparison.OrdinalIgnoreCase);
        }
    
        /// <summary>
        /// 日期时间; DateTime.MinValue when the value is not one
        /// </summary>
        public static DateTime Check_DateTime(object obj)
        {
            DateTime time;
            return obj != null && DateTime.TryParse(obj.ToString(), out time) ? time : DateTime.MinValue;
        }

        /// <summary>
        /// 是否文本或网页文件 (.txt, .htm, .html, any case)
        /// </summary>
        public static bool IsTxtOrHtml(string fileName)
        {
            return Array.IndexOf(new[] { ".txt", ".htm", ".html" }, (System.IO.Path.GetExtension(fileName) ?? "").ToLower()) >= 0;
        }

        /// <summary>
        /// 域名: the host of the address (with its port when asked), empty when it is not one
        /// </summary>
        public static string GetDomain(string url, bool withPort)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return string.Empty;
            return withPort ? uri.Authority : uri.Host;
        }
}
}
