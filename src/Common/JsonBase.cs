using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 读取 JSON 的值
    /// </summary>
    public static class JsonBase
    {
        /// <summary>
        /// key 的值作为文本: 字符串原样, 对象和数组为 JSON, 没有时为空
        /// </summary>
        public static string ReadString(JObject jData, string key)
        {
            JToken token = jData == null ? null : jData[key];
            if (token == null || token.Type == JTokenType.Null)
                return string.Empty;
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }

    /// <summary>
    /// 页面回调: callback(true, data) 成功, callback(false, data) 失败
    /// </summary>
    public static class JavascriptCallbackExtensions
    {
        public static void Success(this IJavascriptCallback cb, object data)
        {
            cb.ExecuteAsync(true, data);
        }

        public static void Failure(this IJavascriptCallback cb, object data)
        {
            cb.ExecuteAsync(false, data);
        }
    }
}

namespace LandaTix.Code.JSObjects.Common
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 页面调用的日志
        /// </summary>
        public static void WriteLog_ForJs_Log(string text)
        {
            LandaTix.Code.Common.LogHelper.Log("[JS] " + text);
        }
    }
}
