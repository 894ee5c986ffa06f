/*
 * Plain data shapes for the customer export and the WeChat customer-service account and link
 * calls. Property names are lower-case and keep their underscores, so Json.NET with default
 * settings maps them exactly as written.
 */
namespace LandaTix.Code.Model.WeWorkPress.Requests
{
    /// <summary>
    /// 导出企业微信客户的条件
    /// </summary>
    public class ExportFlyingBirdRequest
    {
        public string appid { get; set; }
        public string keyword { get; set; }
        public int page { get; set; }
        public int size { get; set; }
    }

    /// <summary>
    /// 微信客服帐号
    /// </summary>
    public class WxKeFuGetRequest
    {
        public string open_kfid { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 微信客服推广链接 (同步)
    /// </summary>
    public class WxKeFuAsycCustomRequest
    {
        public string open_kfid { get; set; }
        public string scene { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 微信客服推广链接 (取)
    /// </summary>
    public class WxKeFuGetCustomRequest
    {
        public string open_kfid { get; set; }
        public string id { get; set; }
    }
}

namespace LandaTix.Code.Model.WeWorkPress.Responses
{
    /// <summary>
    /// 微信客服授权的回复
    /// </summary>
    public class WxKeFuThirdAuthResponse
    {
        /// <summary>
        /// ret is a string, so a numeric ret in a reply is read as its text.
        /// </summary>
        public string ret { get; set; }
        public string errmsg { get; set; }
    }
}
