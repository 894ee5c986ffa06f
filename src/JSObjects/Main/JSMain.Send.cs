using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 更新消息状态: the send result (zh: msgid, oi: clientmsgid, status) to the page.
        /// </summary>
        private void UpdateMessageStatus(JObject data)
        {
            parentForm.ExecuteJavascript(MessageJsHelper.CreateUpdateMessageStatus(data.ToString(Formatting.None)));
        }

        #region 快捷回复发送

        // 快捷回复的发送: the same endpoints and fields as AddLocalMessageAndSendMessage, one per kind.

        private HttpResult fastSend(SessionItem session, string content, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendText.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, content = content, accessway = session.accessway, taskid = session.visitorid, isnote = 0 });
        }

        private HttpResult fastSend(SessionItem session, ImageContentModel model, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendImage.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, url = model.url, thumburl = model.thumburl, accessway = session.accessway, taskid = session.visitorid });
        }

        private HttpResult fastSend(SessionItem session, FileContentModel model, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendFile.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, url = model.url, name = model.name, savename = model.savename, length = model.length, accessway = session.accessway, taskid = session.visitorid });
        }

        private HttpResult fastSend(SessionItem session, ImgTxtLinkContentModel model, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendImgTxtLink.ashx", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, linkurl = model.linkurl, imgurl = model.imgurl, title = model.title, description = model.description, accessway = session.accessway, taskid = session.visitorid });
        }

        private HttpResult fastSend(SessionItem session, VoiceContentModel model, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendVoice.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, url = model.url, playlength = model.playlength, length = model.length, accessway = session.accessway, taskid = session.visitorid });
        }

        private HttpResult fastSend(SessionItem session, AppCardContentModel model, string clientmsgid)
        {
            return HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendTransferTask.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = clientmsgid, title = model.title, url = model.pagepath, imgurl = model.imgurl, filename = model.filename, sourceurl = model.url, accessway = session.accessway, visitorid = session.visitorid });
        }

        #endregion 快捷回复发送
    }
}
