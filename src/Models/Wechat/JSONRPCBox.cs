/*
 * Holds a page message as either parsed params or an error. Parse builds a new box and leaves the
 * instance it is called on unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Models.Wechat
{
    /// <summary>
    /// 页面传来的 JSON-RPC 包: {"params":{...}} or {"error":{"code":..,"message":".."}}.
    /// </summary>
    public class JSONRPCBox<T>
    {
        public T @params { get; set; }

        public JSONRPCError Error { get; set; }

        public JSONRPCBox<T> Parse(string json)
        {
            JObject obj = JObject.Parse(json);
            JSONRPCBox<T> box = new JSONRPCBox<T>();
            // An error object takes priority. Otherwise params is read, or the whole object if
            // params is absent, so {"a":1} parses the same as {"params":{"a":1}}.
            if (obj["error"] != null && obj["error"].Type == JTokenType.Object)
                box.Error = obj["error"].ToObject<JSONRPCError>();
            else
                box.@params = (obj["params"] ?? obj).ToObject<T>();
            return box;
        }
    }

    public class JSONRPCError
    {
        public int code { get; set; }

        public string message { get; set; }
    }
}
