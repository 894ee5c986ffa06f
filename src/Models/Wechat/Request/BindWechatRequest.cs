/*
 * The fields posted to /mpapi/bind to bind an official account.
 */
namespace LandaTix.Code.Models.Wechat.Request
{
    /// <summary>
    /// 绑定微信公众号的参数
    /// </summary>
    public class BindWechatRequest
    {
        public string appid { get; set; }

        public string appsecret { get; set; }

        public string name { get; set; }

        public string token { get; set; }
    }
}
