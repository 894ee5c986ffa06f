/*
 * Answers the settings page's requests for self-service menus, chat forms, applets, uploads,
 * emoticons, shortcuts and the web-chat script. Requests that bring an IJavascriptCallback go
 * through Reply, which runs the server call on the calling thread, sends its text to the callback
 * and disposes it. Requests that name a page function go through CallPage, which calls that
 * function on the open settings window on its UI thread. Uploads and the script download first
 * show a dialog on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.ClientCore
{
    /// <summary>
    /// 设置页面的客户端代理: the settings page's menus, chat forms, uploads, emoticons, shortcuts,
    /// applets and the web-chat SDK, each a request to the server whose reply goes back to the page
    /// (its callback, or the page function it named).
    /// </summary>
    public static class JSONProxy
    {
        /// <summary>调用页面函数 fn(reply) on the open settings window.</summary>
        private static void CallPage(string fn, string reply)
        {
            // With no settings window open, the reply is dropped.
            FSettings form = FSettings.Instance;
            if (form != null)
                form.InvokeOnUiThreadIfRequired(() => form.ExecuteJavascript(fn + "(" + reply + ");"));
        }

        private static void Reply(IJavascriptCallback callback, string reply)
        {
            // The callback is disposed after its one answer, so a callback passed to Reply cannot
            // be used again.
            callback.ExecuteAsync(reply);
            callback.Dispose();
        }

        public static class Account
        {
            /// <summary>小程序应用列表</summary>
            public static void ChatFormInit(IJavascriptCallback callback, string param)
            {
                // An empty param sends no body.
                Reply(callback, ServiceApi.Post("applets", "list", string.IsNullOrEmpty(param) ? null : param));
            }
        }

        public static class Settings
        {
            public static void buffetMenuInit(IJavascriptCallback callback) { Reply(callback, ServiceApi.Post("buffetmenu", "list")); }

            public static void buffetMenuLoadSettings(IJavascriptCallback callback, string op) { Reply(callback, ServiceApi.Post("buffetmenu", "list")); }

            public static void buffetmenuSaveSettings(IJavascriptCallback callback, string jsarray, string op) { Reply(callback, ServiceApi.Post("buffetmenu", "save", jsarray)); }

            public static void chatFormsInit(IJavascriptCallback callback) { Reply(callback, ServiceApi.Post("chatform0", "list")); }

            /// <summary>
            /// accessway picks the resource, so 2 gives "chatform2". chatFormsInit is the same as
            /// accessway 0.
            /// </summary>
            public static void chatFormsLoadSettings(IJavascriptCallback callback, int accessway, string op) { Reply(callback, ServiceApi.Post("chatform" + accessway, "list")); }

            public static void chatFormsSaveSettings(IJavascriptCallback callback, string jsarray, int accessway, string op) { Reply(callback, ServiceApi.Post("chatform" + accessway, "save", jsarray)); }
        }

        public static class FileTransfer
        {
            /// <summary>选择图片上传: the stored file's information handed to the page function.</summary>
            public static void ExecuteUploadDlg(string callback, bool thumb, int maxSizeMB)
            {
                // Images are always stored with istmp=1, and thumb is sent as 1 or 0.
                Upload(callback, "Images(*.jpg;*.gif;*.png;*.bmp)|*.jpg;*.gif;*.png;*.bmp", "/upload?istmp=1&thumb=" + (thumb ? 1 : 0), maxSizeMB);
            }

            /// <summary>选择语音上传</summary>
            public static void ExecuteUpload_Voice(string callback, bool istmp)
            {
                // A maxSizeMB of 0 turns the size check off for voice files.
                Upload(callback, "Voice files(*.wav;*.mp3;*.amr)|*.wav;*.mp3;*.amr", "/upload?istmp=" + (istmp ? 1 : 0) + "&thumb=0", 0);
            }

            private static void Upload(string callback, string filter, string path, int maxSizeMB)
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = filter })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    string file = dialog.FileName;
                    // A limit of 0 or less means no limit. The long literals keep the product from
                    // overflowing int. With maxSizeMB 2 the limit is 2097152 bytes, so a file of
                    // 2097153 bytes is refused, and 2048 gives 2147483648 instead of wrapping
                    // negative.
                    if (maxSizeMB > 0 && new FileInfo(file).Length > maxSizeMB * 1024L * 1024L)
                    {
                        CallPage(callback, JsonConvert.SerializeObject(new { code = (int)LandaTix.Code.Enums.EnumErrorCode.error, message = LandaTix.Res.Setting.String1 }));
                        return;
                    }
                    // Only the post runs on a background task, since the dialog above needs the UI
                    // thread. CallPage moves the reply back to that thread.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + path, new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
                        // A non-OK reply becomes {code: error, message: server text}, so the page
                        // function is called either way.
                        CallPage(callback, result.StatusCode == System.Net.HttpStatusCode.OK ? result.Html : JsonConvert.SerializeObject(new { code = (int)LandaTix.Code.Enums.EnumErrorCode.error, message = result.Html }));
                    });
                }
            }
        }

        public static class Emoticon
        {
            public static void GetEmotionInit(IJavascriptCallback callback) { Reply(callback, ServiceApi.Post("emotion", "list")); }

            /// <summary>表情分组: add, upd, del, swapseq; the reply to the page function named.</summary>
            public static void OnClientMessage_EmotionManage(string op, string json, string callback)
            {
                // Page operations map to server ones: upd becomes edit, del becomes delete and
                // swapseq becomes sort. Any other op, such as add, is sent unchanged.
                CallPage(callback, ServiceApi.Post("emotion", op == "upd" ? "edit" : op == "del" ? "delete" : op == "swapseq" ? "sort" : op, json));
            }
        }

        public static class Shortcut
        {
            /// <summary>快捷短语: get, add; the reply to the page function named.</summary>
            public static void OnClientMessage_ShorcutManage(string op, string json, string callback)
            {
                // get becomes list and sends no body. Any other op is sent with json.
                CallPage(callback, ServiceApi.Post("shortcut", op == "get" ? "list" : op, op == "get" ? null : json));
            }
        }

        public static class NativeJsInterface
        {
            /// <summary>
            /// 下载 JS SDK: the web-chat script package for the page's reporter server, saved where
            /// the operator chooses.
            /// </summary>
            public static void DownloadJavaScriptPackage(string param)
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "JavaScript(*.js)|*.js", FileName = "landatix-sdk.js" })
                {
                    // The file is chosen before the request, so cancelling sends nothing.
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    // param is sent as server in the body, and the request blocks the calling
                    // thread until the reply arrives.
                    HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chatpage/sdk", new { server = param });
                    // On a non-OK reply only a log line is written, and no file is created.
                    if (result.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        LogHelper.Log("DownloadJavaScriptPackage:" + result.Html);
                        return;
                    }
                    File.WriteAllText(dialog.FileName, result.Html);
                }
            }

            /// <summary>设置窗口的文字 (Res.Setting) by name.</summary>
            public static string GetString(string name)
            {
                // Gives null for a name that has no resource.
                return LandaTix.Res.Setting.ResourceManager.GetString(name);
            }
        }
    }

    public static class UrlHelper
    {
        public static bool IsUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
