/*
 * Posts each settings request with authorization to the server and hands the reply body back to
 * the page as a JSON string literal.
 */
using LandaTix.Code.Common;
using Newtonsoft.Json;

namespace LandaTix.Code
{
    /// <summary>
    /// 我的配置: the settings page's account and site configuration requests; each answers the server's reply text.
    /// </summary>
    public static class JSSettingBP
    {
        public static string GetMySettingList(string param)
        {
            return Request("/api/setting/getmysettinglist", param);
        }

        public static string UpdateUserConfig(string param)
        {
            return Request("/api/setting/updateuserconfig", param);
        }

        public static string UpdateSiteConfig(string param)
        {
            return Request("/api/setting/updatesiteconfig", param);
        }

        private static string Request(string path, string param)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + path, new { param = param });
            // Serializing the body text quotes and escapes it, so a reply of {"code":0} comes back
            // as "{\"code\":0}" and a null body as null.
            return JsonConvert.SerializeObject(result.Html);
        }
    }
}
