using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as a JSON value, to be placed inside a JSON object sent to the page.
        /// </summary>
        public static JToken ToJson(this object obj)
        {
            return obj == null ? null : JToken.FromObject(obj);
        }

        /// <summary>
        /// Hands the object to the page's callback as one JSON string (JSMain.WorkOrderExport.cs).
        /// </summary>
        public static void ExecuteAsyncJsonResult(this CefSharp.IJavascriptCallback callback, object obj)
        {
            callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }

        public static int Check_Int(this JToken token)
        {
            return CheckData.Check_Int(token);
        }

        /// <summary>
        /// The JSON text as a value (object, array, string …).
        /// </summary>
        public static object fromJson(this string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json);
        }

        public static string Check_String(this object token)
        {
            return CheckData.Check_String(token);
        }
    }
}
