using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;

namespace MiChatLibrary.WeChat.JSApi
{
    /// <summary>
    /// 粉丝备注的请求: the remark and the fans (conversations) it goes to.
    /// </summary>
    public class WTGroupJsonBase
    {
        public string remark { get; set; }

        public JArray conversations { get; set; }
    }

    public static class CommonConstant
    {
        public const string ErrorTip = "{0} 错误:{1}";
    }

    public static class StringExtensions
    {
        public static int ToInt32(this string text)
        {
            return CheckData.Check_Int(text);
        }
    }

    /// <summary>
    /// 公众号接口视图: each view stands for one request of the official account (ApiName); asked
    /// with the page's JSON, it posts to /mpapi/&lt;ApiName&gt; and answers the page function named.
    /// </summary>
    public class UcBaseView : UserControl
    {
        public UcBaseView(string name, string apiName)
        {
            this.Name = name;
            this.ApiName = apiName;
            this.Visible = false;
        }

        public string ApiName { get; private set; }

        public void Request(FSettings form, string callback, string json)
        {
            Task.Run(() =>
            {
                string reply = ChannelApi.Post("/mpapi/" + ApiName, json);
                form.JsCefCallback(callback, reply);
            });
        }

        // 显示子视图
        public void ShowUcView(UcBaseView view)
        {
            foreach (Control c in this.Controls)
                c.Visible = c == view;
        }
    }

    /// <summary>
    /// 消息视图 (ucMsgView): holds the request views of the official account's tabs.
    /// </summary>
    public class UcMDBaseView : UserControl
    {
    }

    /// <summary>
    /// 群发消息的推送通道: sends the page's reply to the fans through the server.
    /// </summary>
    public class WxWay
    {
        public void triggerPushEventByCode(string code, int timeout, string eventName, string json)
        {
            JObject reply = ChannelApi.PostObject("/mpapi/wechatReply", json);
            if (reply == null || CheckData.Check_Int(reply["errcode"]) != 0)
                LogHelper.Log("WxWay." + code + " " + eventName, reply?.ToString());
        }
    }
}
