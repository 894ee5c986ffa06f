/*
 * Binds an official account on the server and shows tips on the settings page. Binding reports
 * failure as false, and a tip with no settings window open becomes a log line.
 */
using System.Net;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models.Wechat.Request;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Models.Wechat
{
    /// <summary>
    /// 微信公众号业务: binds an official account on the server.
    /// </summary>
    public static class WechatBusiness
    {
        public static bool BindAccount(BindWechatRequest request)
        {
            if (request == null)
                return false;
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/mpapi/bind", request);
            // A null request, a non-200 status, a non-JSON reply and an errcode other than success
            // all give false, so the caller cannot tell these cases apart.
            if (result == null || result.StatusCode != HttpStatusCode.OK)
                return false;
            JObject reply = result.JsonToObject<JObject>();
            return reply != null && (EnumErrorCode)CheckData.Check_Int(reply["errcode"]) == EnumErrorCode.success;
        }
    }

    /// <summary>
    /// 设置窗口的提示: the message shows as a tip on the settings page.
    /// </summary>
    public static class LayoutForm
    {
        public static void ShowMessage(string message)
        {
            LandaTix.Forms.FSettings form = LandaTix.Forms.FSettings.Instance;
            if (form == null)
            {
                LogHelper.Log("LayoutForm.ShowMessage:" + message);
                return;
            }
            // The message is JSON-encoded so quotes and line breaks form a valid JavaScript
            // string. For example, it's "ok" is passed as "it's \"ok\"".
            form.ExecuteJavascript("showTip(" + Newtonsoft.Json.JsonConvert.SerializeObject(message) + ");");
        }
    }
}
