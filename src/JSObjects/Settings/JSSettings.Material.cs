using System;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 公众号素材、菜单与上传 (JSSettings.15.cs): what the page asked last, and the local menu
    /// caches.
    /// </summary>
    public partial class JSSettings
    {
        // 页面上次的回调名、参数与上传的选项
        private string callbackName;
        private string json;
        private IJavascriptCallback jscb;
        private int istmp;
        private int thumb;
        private int width;
        private int height;

        // 保存到本地: the page's JSON kept in the local cache of its kind and the account; the page's callback told
        private void SaveCacheToLocal(FSettings form, string kind)
        {
            string code = form.CurrFriend == null ? "" : form.CurrFriend.Server_CustomerCode;
            bool saved = LandaTix.Code.ComObjects.Settings.MaterialMessageCache.SaveToSQLight(new LandaTix.Code.ComObjects.Settings.MaterialMessageCache().FromJSON(this.json), "WECHAT_" + kind.ToUpper() + "_CACHE_" + code);
            if (!string.IsNullOrEmpty(this.callbackName))
                form.ExecuteJavascript(this.callbackName + "(" + JsonConvert.SerializeObject(saved) + ");");
        }

        // 下载完成
        private void filedowncp(string file)
        {
            tipOther.ToTip(string.IsNullOrEmpty(file) ? Res.Setting.String10 : file, string.IsNullOrEmpty(file));
        }
    }
}
