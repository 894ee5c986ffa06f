using Newtonsoft.Json.Linq;

namespace Mi2
{
    /// <summary>
    /// JSON 解析
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// 解析为 dynamic (a JObject: obj.key reads the key).
        /// </summary>
        public static dynamic ParseDynamicJson(string json)
        {
            return JObject.Parse(json);
        }
    }
}
