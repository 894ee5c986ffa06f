using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 服务配置的请求: the settings page's service configuration lists at the server
    /// (/cmdServiceSettings/{list}/{op}, reply {code, message, data}), used by the setting managers.
    /// </summary>
    internal static class ServiceApi
    {
        /// <summary>
        /// 提交: the page's JSON text (or an object) posted; the reply's text, or an error reply when none came.
        /// </summary>
        internal static string Post(string list, string op, object body = null)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/cmdServiceSettings/" + list + "/" + op, body is string ? JsonConvert.DeserializeObject((string)body) : body);
            if (result.StatusCode != HttpStatusCode.OK)
            {
                LogHelper.Log("ServiceApi.Post " + list + "/" + op + ":" + result.Html);
                return JsonConvert.SerializeObject(new { code = (int)EnumErrorCode.error, message = result.Html });
            }
            return result.Html;
        }

        /// <summary>
        /// 读取: the reply's data, an empty list when the server refused.
        /// </summary>
        internal static JToken Data(string list, string op = "list", object body = null)
        {
            JObject jData = JsonConvert.DeserializeObject(Post(list, op, body)) as JObject;
            return jData != null && CheckData.Check_Int(jData["code"]) == (int)EnumErrorCode.success ? jData["data"] : new JArray();
        }
    }
}
