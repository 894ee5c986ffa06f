using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 小程序、接待组件与 H5 页面 (JSSettings.12.cs): requests to the server's /api/web/&lt;name&gt;,
    /// QR codes made here, the reply to the page's callback.
    /// </summary>
    public partial class JSSettings
    {
        private static string GenerateMsg(int status, string data, string msg)
        {
            JToken token = null;
            if (!string.IsNullOrEmpty(data))
            {
                try { token = JToken.Parse(data); } catch (JsonException) { token = data; }
            }
            return JsonConvert.SerializeObject(new JObject { ["status"] = status, ["data"] = token, ["msg"] = msg }, Formatting.None);
        }

        private static void WebApiRequest(string name, string param, IJavascriptCallback callback)
        {
            string reply = ChannelApi.Post("/api/web/" + name, param);
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(reply);
        }

        private void GetReceiveCpts(string param, IJavascriptCallback callback) { WebApiRequest("webGetReceiveCpts", param, callback); }

        private void SaveReceiveCpt(string param, IJavascriptCallback callback) { WebApiRequest("webSaveReceiveCpt", param, callback); }

        private void DelReceiveCpt(string param, IJavascriptCallback callback) { WebApiRequest("webDelReceiveCpt", param, callback); }

        private void WebReady(string param, IJavascriptCallback callback) { WebApiRequest("webReady", param, callback); }

        private static Image QRCodeImage(string url)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 5;
            encoder.QRCodeVersion = 0;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
            return encoder.Encode(url);
        }

        // H5 页面的二维码 (base64)
        private void CreateQRCodeH5(string url, IJavascriptCallback callback)
        {
            callback.ExecuteAsync(CImageLibrary.ToBase64(QRCodeImage(url)));
        }

        // H5 页面的二维码保存为图片 ({"url":...}); the callback gets the file
        private void DownQRCodeH5(string param, IJavascriptCallback callback)
        {
            string url = CheckData.Check_String(JObject.Parse(param)["url"]);
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG(*.png)|*.png", FileName = "qrcode.png" })
            {
                if (dialog.ShowDialog(parentForm) != DialogResult.OK)
                    return;
                QRCodeImage(url).Save(dialog.FileName, ImageFormat.Png);
                callback.ExecuteAsync(dialog.FileName);
            }
        }

        // 认证文件上传: the callback gets the server's reply
        private void UploadVerifiedFile(IJavascriptCallback callback)
        {
            int status;
            string data, msg;
            new LandaTix.Code.Util.UpFileController().UploadFileByOpen(0, 0, out status, out data, out msg);
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(GenerateMsg(status, data, msg));
        }

        // 接待组件预览 ({"url":...}) in the browser
        private void CptPreview(string param, IJavascriptCallback callback)
        {
            string url = CheckData.Check_String(JObject.Parse(param)["url"]);
            if (!string.IsNullOrEmpty(url))
                CheckData.OpenBrowser(url.StartsWith("/") ? Config.ServerURL + url : url);
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(!string.IsNullOrEmpty(url));
        }

        // 聊天页面 ({"url":...}) saved as a file
        private void DownChatPage(string param, IJavascriptCallback callback)
        {
            string url = CheckData.Check_String(JObject.Parse(param)["url"]);
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "HTML(*.html)|*.html", FileName = "chat.html" })
            {
                if (dialog.ShowDialog(parentForm) != DialogResult.OK)
                    return;
                using (System.Net.WebClient client = new System.Net.WebClient())
                    client.DownloadFile(url.StartsWith("/") ? Config.ServerURL + url : url, dialog.FileName);
                callback.ExecuteAsync(dialog.FileName);
            }
        }

        // 公众号列表: the list goes to the page function the request names ("callback"), else wechatGetList
        private void WechatGetList(string json)
        {
            JObject obj = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json) as JObject;
            string callback = CheckData.Check_String(obj?["callback"]);
            string reply = ChannelApi.Post("/mpapi/wechatGetList", json);
            parentForm.JScript.TriggerJsCallback(string.IsNullOrEmpty(callback) ? "wechatGetList" : callback, JsonConvert.DeserializeObject(reply));
        }
    }
}
