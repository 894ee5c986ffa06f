/*
 * Translates one cached chat message for the page: its text is taken from the stored content,
 * translated, written back onto the cached item under "translate", and returned as compact {key,
 * translateText} JSON.
 */
using System.Collections.Generic;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Statics
{
    /// <summary>
    /// 客户端帮助
    /// </summary>
    public static class ClientHelper
    {
        /// <summary>
        /// 翻译消息: the cached message with this id, its translation kept on it;
        /// {key, translateText} for the page.
        /// </summary>
        public static string TranslateMsg(string key)
        {
            MessageItem item = MessageCacheManager.GetMessageItem(key);
            string result = string.Empty;
            if (item != null)
            {
                // Json.NET gives null for null or empty content, and then the raw content is used
                // as the text; otherwise the text is the JSON's "content" field.
                JObject content = JsonConvert.DeserializeObject<JObject>(item.content ?? "");
                string text = content == null ? item.content : CheckData.Check_String(content["content"]);
                result = Translate.TextTranslate(text, "auto", Config.GetLocalSettingValue<string>("TranslateLanguage"));
                MessageCacheManager.UpdateMessageItem(key, new Dictionary<string, object> { { "translate", result } });
            }
            // When no cached message has this key, translateText is empty and nothing is
            // translated or stored.
            return new JObject { ["key"] = key, ["translateText"] = result }.ToString(Formatting.None);
        }
    }
}
