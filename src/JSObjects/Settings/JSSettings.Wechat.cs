using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 公众号海报、推广码、带参二维码与推送 (JSSettings.14.cs): each request goes to the server's
    /// /mpapi/&lt;name&gt; and its reply to the page function the page named.
    /// </summary>
    public partial class JSSettings
    {
        // 打开着的设置窗口的接口
        internal static JSSettings Instance
        {
            get { return FSettings.Instance == null ? null : new JSSettings(FSettings.Instance); }
        }

        internal void OnwechatUpdPosterTemplate(Form form, string callback, string json)
        {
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
        private const int F_SETTING_CONFIG_IDENTICAL = 1001;
        private const int WAY_WAITER_1 = 1002;
        private const int API_LEVEL_LOW = 1003;

        // 公众号接口等级 (the server's level of the account)
        private const string MICHATAPILEVEL = "MICHATAPILEVEL";

        private System.Collections.Generic.Dictionary<string, string> Ade1Configs
        {
            get
            {
                JObject reply = ChannelApi.PostObject("/mpapi/wechatGetApiLevel", null);
                return new System.Collections.Generic.Dictionary<string, string> { { MICHATAPILEVEL, CheckData.Check_String(reply?["data"]?["level"]) } };
            }
        }

        // 群发消息的推送通道
        private MiChatLibrary.WeChat.JSApi.WxWay wxway;

        private void CreateWxWay()
        {
            wxway = new MiChatLibrary.WeChat.JSApi.WxWay();
        }

        private void ExecuteJsFunc(string callback, int code)
        {
            parentForm.JsCefCallback(callback, code.ToString());
        }

        private void ConsoleAppendLine(string text)
        {
            LogHelper.Log(text);
        }

        private static bool JSCallbackIsAlive(CefSharp.IJavascriptCallback jscb)
        {
            return jscb != null && jscb.CanExecute;
        }

        private static void ExecJSCbSucceed(CefSharp.IJavascriptCallback jscb, object data)
        {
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
                string reply = ChannelApi.Post("/mpapi/" + name, json);
                FSettings settings = form as FSettings;
                if (settings != null && !string.IsNullOrEmpty(callback))
                    settings.InvokeOnUiThreadIfRequired(() => settings.ExecuteJavascript(callback + "(" + reply + ");"));
            }
            catch (Exception ex)
            {
                LogHelper.Log(name, ex.ToString());
            }
        }

        private static void ExportList(Form form, string path, JObject obj)
        {
            ((FSettings)form).ExportList(path, obj);
        }
    }
}
