using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 序列化: the object as the JSON text the page reads, dates written by the shared
        /// converter; null gives "null".
        /// </summary>
        private static string Jsonify(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, Consts.DateTimeConverter);
        }

        /// <summary>
        /// 反序列化: a JSON text, or an object taken through its JSON, as T.
        /// </summary>
        private static T Jsonify<T>(object obj)
        {
            return JsonConvert.DeserializeObject<T>(obj as string ?? Jsonify(obj));
        }
    }
}
