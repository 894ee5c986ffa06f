using LandaTix.Code.Common;
using Newtonsoft.Json;

namespace MiDataRWLib
{
    /// <summary>
    /// 服务器上的数据表 (named after the row type, e.g. SQReplyGroupEx): list and add.
    /// </summary>
    public class CacheRWL<T>
    {
        private static string Path(string op)
        {
            return "/api/cache/" + typeof(T).Name + "/" + op;
        }

        public object GetList(string json)
        {
            return JsonConvert.DeserializeObject(ChannelApi.Post(Path("list"), json));
        }

        public string Add(string json)
        {
            return ChannelApi.Post(Path("add"), json);
        }
    }
}
