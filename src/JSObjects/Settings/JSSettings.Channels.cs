/*
 * Gives the settings page's channel features their native side. Most WeChat requests go through
 * WechatRequest, which posts the page's JSON to a server path built from the request name and
 * hands the raw reply to a named page function on the settings form's UI thread. Log exports are
 * handed to the form, and the web component calls return the server reply through a CefSharp
 * callback. The QR code, file and preview helpers work with local dialogs, the browser and an
 * upload controller. The fields at the end hold the page's last callback name and JSON, which
 * SaveCacheToLocal reads.
 */
using System;
using LandaTix.Code.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using CefSharp;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// What the channel pieces (official accounts, mini-programs, Douyin, Weibo, WeCom, WeChat
    /// customer service) call on the bridge itself.
    /// </summary>
    public partial class JSSettings
    {
        // 设置窗口 (Control.Invoke runs on its UI thread)
        private System.Windows.Forms.Control Control
        {
            // Exposes the settings form as a plain Control, so callers can use its Invoke to run
            // work on the form's UI thread.
            get { return parentForm; }
        }

        private void Log(string text)
        {
            LogHelper.Log(text);
        }

        private void OpenBrowser(string url)
        {
            CheckData.OpenBrowser(url);
        }

        private void CallJS(string script)
        {
            parentForm.ExecuteJavascript(script);
        }
    

        // 打开着的设置窗口的接口
        internal static JSSettings Instance
        {
            // Builds a new bridge around the open settings window on each read, so two reads give
            // two separate objects. It is null while no settings window is open.
            get { return FSettings.Instance == null ? null : new JSSettings(FSettings.Instance); }
        }

        internal void OnwechatUpdPosterTemplate(Form form, string callback, string json)
        {
            // Each On... wrapper only picks the server path name. For example, OnwechatGetCode
            // posts to /mpapi/wechatGetCode and answers the page through WechatRequest.
            WechatRequest(form, "wechatUpdPosterTemplate", callback, json);
        }

        internal void OnwechatDelPosterTemplate(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelPosterTemplate", callback, json);
        }

        internal void OnwechatUpdTemplateByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdTemplateByGroupId", callback, json);
        }

        internal void OnwechatGetFansPoster(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetFansPoster", callback, json);
        }

        internal void OnwechatGetPosterLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetPosterLog", callback, json);
        }

        internal void OnwechatGetCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetCode", callback, json);
        }

        internal void OnwechatAddCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddCode", callback, json);
        }

        internal void OnwechatUpdCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdCode", callback, json);
        }

        internal void OnwechatDelCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelCode", callback, json);
        }

        internal void OnwechatUpdCodeByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdCodeByGroupId", callback, json);
        }

        internal void OnwechatGetCodeLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetCodeLog", callback, json);
        }

        internal void OnwechatGetQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetQrcode", callback, json);
        }

        internal void OnwechatAddQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddQrcode", callback, json);
        }

        internal void OnwechatUpdQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdQrcode", callback, json);
        }

        internal void OnwechatDelQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelQrcode", callback, json);
        }

        internal void OnwechatUpdQrcodeByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdQrcodeByGroupId", callback, json);
        }

        internal void OnwechatGetQrcodeLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetQrcodeLog", callback, json);
        }

        internal void OnwechatGetPush(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetPush", callback, json);
        }

        internal void OnwechatAddPush(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddPush", callback, json);
        }

        internal void OnwechatExportPoster(Form form, JObject obj)
        {
            // The export wrappers pass the matching log path to the form, which must be an
            // FSettings because ExportList casts it.
            ExportList(form, "/mpapi/wechatGetPosterLog", obj);
        }

        internal void OnwechatExportCode(Form form, JObject obj)
        {
            ExportList(form, "/mpapi/wechatGetCodeLog", obj);
        }

        internal void OnwechatExportQrcode(Form form, JObject obj)
        {
            ExportList(form, "/mpapi/wechatGetQrcodeLog", obj);
        }

        // 公众号的结果码
        private const int SucceedCode = 0;
        /// <summary>
        /// These are page-facing result codes: ExecJSCbSucceed reports SucceedCode, and ApiFail
        /// sends API_LEVEL_LOW.
        /// </summary>
        private const int F_SETTING_CONFIG_IDENTICAL = 1001;
        private const int WAY_WAITER_1 = 1002;
        private const int API_LEVEL_LOW = 1003;

        // 公众号接口等级 (the server's level of the account)
        private const string MICHATAPILEVEL = "MICHATAPILEVEL";

        private System.Collections.Generic.Dictionary<string, string> Ade1Configs
        {
            get
            {
                // Every read posts /mpapi/wechatGetApiLevel again. The level comes from
                // data.level, and the null-conditional steps keep a missing reply or data field
                // from throwing here.
                JObject reply = ChannelApi.PostObject("/mpapi/wechatGetApiLevel", null);
                return new System.Collections.Generic.Dictionary<string, string> { { MICHATAPILEVEL, CheckData.Check_String(reply?["data"]?["level"]) } };
            }
        }

        // 群发消息的推送通道
        private MiChatLibrary.WeChat.JSApi.WxWay wxway;

        private void CreateWxWay()
        {
            // Replaces any earlier WxWay instance held in the field.
            wxway = new MiChatLibrary.WeChat.JSApi.WxWay();
        }

        private void ExecuteJsFunc(string callback, int code)
        {
            // The code is sent as its decimal text, so API_LEVEL_LOW reaches the page as "1003".
            parentForm.JsCefCallback(callback, code.ToString());
        }

        private void ConsoleAppendLine(string text)
        {
            LogHelper.Log(text);
        }

        private static bool JSCallbackIsAlive(CefSharp.IJavascriptCallback jscb)
        {
            // A callback counts as alive only when it exists and its JavaScript context can still
            // run it.
            return jscb != null && jscb.CanExecute;
        }

        private static void ExecJSCbSucceed(CefSharp.IJavascriptCallback jscb, object data)
        {
            // Sends {code: 0, data} to the page. A null or dead callback is skipped without any
            // error.
            if (JSCallbackIsAlive(jscb))
                jscb.ExecuteAsync(new { code = SucceedCode, data = data });
        }

        // 视图发出请求
        private void WApiUc(MiChatLibrary.WeChat.JSApi.UcBaseView view, string callback, string json)
        {
            view.Request(parentForm, callback, json);
        }

        // 接口等级不够
        private void ApiFail(string callback)
        {
            ExecuteJsFunc(callback, API_LEVEL_LOW);
        }

        private static void WechatRequest(Form form, string name, string callback, string json)
        {
            try
            {
                // The server reply is spliced in as the argument of the named page function, so it
                // must be a JavaScript expression such as JSON. For callback "show" and reply
                // {"a":1}, the page runs show({"a":1});.
                string reply = ChannelApi.Post("/mpapi/" + name, json);
                FSettings settings = form as FSettings;
                // Nothing reaches the page when the form is not the settings window or no callback
                // name is given, but the post has already been made.
                if (settings != null && !string.IsNullOrEmpty(callback))
                    settings.InvokeOnUiThreadIfRequired(() => settings.ExecuteJavascript(callback + "(" + reply + ");"));
            }
            catch (Exception ex)
            {
                // A failed post is only logged under the request name, and the page function is
                // not called.
                LogHelper.Log(name, ex.ToString());
            }
        }

        private static void ExportList(Form form, string path, JObject obj)
        {
            ((FSettings)form).ExportList(path, obj);
        }
    

        private static string GenerateMsg(int status, string data, string msg)
        {
            JToken token = null;
            if (!string.IsNullOrEmpty(data))
            {
                // Data that parses as JSON is embedded as structure, and any other text as a JSON
                // string. Status 1, data {"id":3} and msg "ok" give
                // {"status":1,"data":{"id":3},"msg":"ok"}. Data "abc" gives "data":"abc", and
                // empty or null data gives "data":null.
                try { token = JToken.Parse(data); } catch (JsonException) { token = data; }
            }
            return JsonConvert.SerializeObject(new JObject { ["status"] = status, ["data"] = token, ["msg"] = msg }, Formatting.None);
        }

        private static void WebApiRequest(string name, string param, IJavascriptCallback callback)
        {
            // Runs on the calling thread and passes the raw reply text to the callback. The
            // callback is skipped when it is null or can no longer execute.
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
            // Byte mode encodes any text. Scale 5 draws each module as 5 by 5 pixels, version 0
            // lets the encoder pick the symbol size from the text length, and level L is the
            // lowest error correction, which gives the smallest symbol.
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
            // The callback receives the image as base64 text and must not be null here.
            callback.ExecuteAsync(CImageLibrary.ToBase64(QRCodeImage(url)));
        }

        // H5 页面的二维码保存为图片 ({"url":...}); the callback gets the file
        private void DownQRCodeH5(string param, IJavascriptCallback callback)
        {
            // param must be a JSON object, and the url value is encoded exactly as given.
            string url = CheckData.Check_String(JObject.Parse(param)["url"]);
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG(*.png)|*.png", FileName = "qrcode.png" })
            {
                // Cancelling the dialog returns without calling the callback.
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
            // The controller's status, data and msg outputs are packed by GenerateMsg into one
            // JSON string for the page.
            new LandaTix.Code.Util.UpFileController().UploadFileByOpen(0, 0, out status, out data, out msg);
            if (callback != null && callback.CanExecute)
                callback.ExecuteAsync(GenerateMsg(status, data, msg));
        }

        // 接待组件预览 ({"url":...}) in the browser
        private void CptPreview(string param, IJavascriptCallback callback)
        {
            string url = CheckData.Check_String(JObject.Parse(param)["url"]);
            // A path starting with / is taken as relative to the server, so "/cpt/1" opens
            // Config.ServerURL + "/cpt/1", and any other text opens as is. The callback then gets
            // true only when a url was given.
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
                // The download runs on the calling thread after the dialog closes. A failed
                // download throws before the callback runs.
                using (System.Net.WebClient client = new System.Net.WebClient())
                    client.DownloadFile(url.StartsWith("/") ? Config.ServerURL + url : url, dialog.FileName);
                callback.ExecuteAsync(dialog.FileName);
            }
        }

        // 公众号列表: the list goes to the page function the request names ("callback"), else wechatGetList
        private void WechatGetList(string json)
        {
            // Blank JSON, or JSON that is not an object, leaves obj null, so the reply goes to
            // wechatGetList. The same JSON text, including its callback field, is posted to the
            // server.
            JObject obj = string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject(json) as JObject;
            string callback = CheckData.Check_String(obj?["callback"]);
            string reply = ChannelApi.Post("/mpapi/wechatGetList", json);
            // The reply text is parsed before it is passed on, so it must be valid JSON.
            parentForm.JScript.TriggerJsCallback(string.IsNullOrEmpty(callback) ? "wechatGetList" : callback, JsonConvert.DeserializeObject(reply));
        }
    

        // 页面上次的回调名、参数与上传的选项
        private string callbackName;
        /// <summary>
        /// json is the page text that SaveCacheToLocal stores, and callbackName is the page
        /// function it then calls. Both must be set before that method runs.
        /// </summary>
        private string json;
        private IJavascriptCallback jscb;
        private int istmp;
        private int thumb;
        private int width;
        private int height;

        // 保存到本地: the page's JSON kept in the local cache of its kind and the account (menus where wechatGetApi reads them); the page's callback told
        private void SaveCacheToLocal(FSettings form, string kind)
        {
            // Without a current friend the account code is empty, so the key ends in _CACHE_.
            string code = form.CurrFriend == null ? "" : form.CurrFriend.Server_CustomerCode;
            // The key is built from the kind. "menu" gives WECHAT_MENUS_CACHE_ plus the code, and
            // any other kind is upper-cased, so "reply" gives WECHAT_REPLY_CACHE_ plus the code. A
            // null kind throws.
            bool saved = LandaTix.Code.ComObjects.Settings.MaterialMessageCache.SaveToSQLight(new LandaTix.Code.ComObjects.Settings.MaterialMessageCache().FromJSON(this.json), "WECHAT_" + (kind == "menu" ? "MENUS" : kind.ToUpper()) + "_CACHE_" + code);
            // The page function receives the save result as true or false.
            if (!string.IsNullOrEmpty(this.callbackName))
                form.ExecuteJavascript(this.callbackName + "(" + JsonConvert.SerializeObject(saved) + ");");
        }

        // 下载完成
        private void filedowncp(string file)
        {
            // An empty file name shows the String10 resource text with the second argument true.
            // Otherwise the file path is shown with it false.
            tipOther.ToTip(string.IsNullOrEmpty(file) ? Res.Setting.String10 : file, string.IsNullOrEmpty(file));
        }
    
    }
}
