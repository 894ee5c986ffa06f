using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 渠道接口 (official accounts, mini-programs, Douyin, Weibo, WeCom): posts the page's JSON to
    /// the server's path and gives back the reply's text; a refused request reads as
    /// {"code":1000,"msg":...}.
    /// </summary>
    public static class ChannelApi
    {
        public static string Post(string path, string json)
        {
            try
            {
                object body = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json);
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, body);
                if (result != null && result.StatusCode == HttpStatusCode.OK && result.JsonToObject<JToken>() != null)
                    return result.Html;
            }
            catch (Exception ex)
            {
                LogHelper.Log("ChannelApi:" + path, ex.ToString());
            }
            return JsonConvert.SerializeObject(new { code = 1000, msg = Res.Setting.String1 });
        }

        public static JObject PostObject(string path, string json)
        {
            return JsonConvert.DeserializeObject(Post(path, json)) as JObject;
        }
    }
}
