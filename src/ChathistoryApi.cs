/*
 * Sends a chat record's html to the server for parsing on a background task. It gives back the
 * status, the numeric code and the data object of the reply. ChathistoryService holds nothing.
 */
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code
{
    /// <summary>
    /// 对话记录服务 (Server.GetService&lt;ChathistoryService&gt;()).
    /// </summary>
    public class ChathistoryService
    {
    }

    /// <summary>
    /// 对话记录接口
    /// </summary>
    public static class ChathistoryApi
    {
        /// <summary>
        /// Until filled, isSuccessStatusCode is false, Code is EnumErrorCode's zero value and Data
        /// is null. A non-OK reply, or one that is not a JSON object, leaves them that way.
        /// </summary>
        public class ApiResult
        {
            public bool isSuccessStatusCode;
            public EnumErrorCode Code;
            public JObject Data;
        }

        /// <summary>
        /// 查看更多: the server parses the record's html and answers {code, data: {message}}.
        /// </summary>
        public static Task<ApiResult> ApiMessageParse(string html)
        {
            return Task.Run(() =>
            {
                ApiResult result = new ApiResult();
                // Exceptions here are not caught, so a failed request or bad JSON faults the
                // returned task.
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chathistory/messageparse", new { html = html });
                result.isSuccessStatusCode = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                JObject jo = result.isSuccessStatusCode ? JsonConvert.DeserializeObject(httpResult.Html) as JObject : null;
                if (jo != null)
                {
                    result.Code = (EnumErrorCode)CheckData.Check_Int(jo[Language.StrCode]);
                    result.Data = jo[Language.StrData] as JObject;
                }
                return result;
            });
        }
    }
}
