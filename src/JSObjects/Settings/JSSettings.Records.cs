/*
 * Shared pieces for the JSSettings bridge: two helpers that run a script or a callback reply on
 * the form, and small nested classes that carry a request's owner, page callback and JSON
 * alongside its result. Result classes such as QueryResponse, CallbackPostResult and IsAdminResult
 * turn a success flag or error code into either a call to the page's function or a failure
 * message. The last types give JSSettingsApp its folder picker, and JSSettingsApp,
 * JSSettingsQTiket and JSSettingsQuestion their parentForm field.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// What the records, exports, logs and uploads pieces ask of the bridge, and the fields of
    /// their closure classes that the pieces read but do not declare.
    /// </summary>
    public partial class JSSettings
    {

        /// <summary>
        /// 调用页面函数: fn followed by its argument list, e.g. fn + "(...)".
        /// </summary>
        private void ExecuteJavascript(string fn, string args)
        {
            // Nothing is inserted between fn and args. It may be called from any thread, because
            // InvokeOnUiThreadIfRequired switches to the form's thread when needed.
            parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(fn + args));
        }

        /// <summary>
        /// 媒体上传完成: the callback gets the stored file (data) and its original name, or the page its error.
        /// </summary>
        private void OnMediaUploaded(EnumErrorCode code, JObject jData, string oname, IJavascriptCallback callback)
        {
            // This method does not marshal to the UI thread itself. On success the callback gets
            // one JSON object, e.g. oname a.png gives {"fname":<data>,"oname":"a.png"}, with fname
            // copied from jData's data member.
            if (code == EnumErrorCode.success)
                callback.ExecuteAsync(JsonConvert.SerializeObject(new { fname = jData["data"], oname = oname }));
            else
                parentForm.ExecuteJavascript("layer.msg('" + Res.Setting.String52 + "');");
        }

        private sealed partial class FirstPost
        {
            public IJavascriptCallback jscb;
            public JSSettings owner;
        }

        private sealed partial class SettingsRequest
        {
            public string json;
            public JSSettings owner;
        }

        /// <summary>
        /// 查询结果: the data to the page's function, or the failure text.
        /// </summary>
        private sealed class QueryResponse
        {
            /// <summary>
            /// request supplies both the page function name and the owner whose form runs the
            /// script.
            /// </summary>
            public QueryRequest request;
            public bool success;
            public JObject jData;

            internal void Show()
            {
                // Success runs request.callback with the compact data; for example, data {"n":1}
                // with callback cb runs cb({"n":1});.
                if (success)
                    request.owner.parentForm.ExecuteJavascript(request.callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                else
                    request.owner.parentForm.ExecuteJavascript("layer.msg('" + Res.Setting.String52 + "');");
            }
        }

        private sealed partial class InitResult
        {
            public EnumErrorCode code;
            public JObject jData;
            public InitRequest request;
        }

        private sealed class InitRequest
        {
            public JSSettings owner;
        }

        private sealed partial class PagedExportState
        {
            public JObject obj;
            public PagedExportRequest request;

            private static void SetValue(JObject o, string key, JToken value) { o[key] = value; }
            private static JToken ToToken(int value) { return value; }
            private static object Serialize(JObject o) { return JsonConvert.SerializeObject(o); }
            /// <summary>
            /// Thread.Sleep blocks whichever thread calls it, so on the UI thread the form stops
            /// responding for ms milliseconds.
            /// </summary>
            private static void Sleep(int ms) { System.Threading.Thread.Sleep(ms); }
            private static void RunScript(FSettings form, string script) { form.ExecuteJavascript(script); }
            private static string Concat(string a, string b, string c) { return a + b + c; }
            private static string SettingString51() { return Res.Setting.String51; }
            private static string SettingString52() { return Res.Setting.String52; }
        }

        private sealed class PagedExportRequest
        {
            public string json;
            public JSSettings owner;
        }

        private sealed partial class SaveCallbackResult
        {
            public EnumErrorCode code;
            public SaveCallbackRequest request;
        }

        private sealed class SaveCallbackRequest
        {
            public JSSettings owner;
            public IJavascriptCallback callback;
            public string jsarray;
        }

        private sealed partial class CallbackPost
        {
            private static object Concat(string a, string b) { return a + b; }
            private static string wSvUcxs1Yv0iyEBf8X5y(int id) { return btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id); }
            private static object Deserialize(string json) { return JsonConvert.DeserializeObject(json); }
            private static HttpStatusCode GetStatusCode(HttpResult result) { return result.StatusCode; }
            private static string GetHtml(HttpResult result) { return result.Html; }
            private static int ToInt(JToken value) { return CheckData.Check_Int(value); }
            private static JToken GetValue(JObject o, string key) { return o[key]; }
            /// <summary>
            /// Defers to InvokeOnUiThreadIfRequired, so action runs inline when already on the
            /// form's thread and is marshalled otherwise.
            /// </summary>
            private static void InvokeOnUiThread(FSettings form, Action action) { form.InvokeOnUiThreadIfRequired(action); }
            private static void Log(object text) { LogHelper.Log(text.ToString()); }
        }

        /// <summary>
        /// CallbackPost's result: the page's callback on success, the failure text otherwise.
        /// </summary>
        private sealed class CallbackPostResult
        {
            public CallbackPost request;
            public EnumErrorCode code;

            /// <summary>
            /// On success jscb is called with no arguments, so the page learns only that the call
            /// succeeded; any other code shows String52 through layer.msg.
            /// </summary>
            internal void ShowResult()
            {
                if (code == EnumErrorCode.success)
                    request.jscb.ExecuteAsync();
                else
                    request.owner.parentForm.ExecuteJavascript("layer.msg('" + Res.Setting.String52 + "');");
            }
        }

        private sealed partial class DataCallbackRequest
        {
            public IJavascriptCallback callback;
            public JSSettings owner;
        }

        private sealed partial class IsAdminResult
        {
            /// <summary>
            /// 是否管理员: the answer's data to the page, or the failure text.
            /// </summary>
            internal void Show()
            {
                // Success builds the script with Tip.show_loading from the compact JSON of
                // jData[Field.data]; failure builds it with Tip.alert and String1.
                if (success)
                    request.owner.parentForm.ExecuteJavascript(Tip.show_loading(JsonConvert.SerializeObject(jData[Field.data], Formatting.None)));
                else
                    request.owner.parentForm.ExecuteJavascript(Tip.alert(Res.Setting.String1));
            }
        }

        private sealed partial class IpLogExportState
        {
            public JObject obj;
            public IpLogExportRequest request;
        }

        private sealed class IpLogExportRequest
        {
            public string json;
            public JSSettings owner;
        }
    }

    public partial class JSSettingsApp
    {
        /// <summary>
        /// parentForm owns the folder dialog and runs the reply script.
        /// </summary>
        private FSettings parentForm;

        /// <summary>
        /// 选择文件夹: starting at path; the chosen folder becomes the download folder and goes to callback.
        /// </summary>
        private void OpenFolder(string path, string callback)
        {
            // The modal dialog is shown on the form's UI thread, which the invoke guarantees even
            // when OpenFolder is called from another thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // A null path starts the dialog with an empty SelectedPath; the using block
                // disposes the dialog after the reply.
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = path ?? string.Empty })
                {
                    // Cancelling or closing the dialog returns with no callback and no change to
                    // DownloadingFolder.
                    if (dialog.ShowDialog(parentForm) != DialogResult.OK)
                        return;
                    // The folder is stored before the page is told. The path reaches callback as a
                    // JSON string literal, so C:\Data becomes "C:\\Data".
                    AppConfig.GetInstance().DownloadingFolder = dialog.SelectedPath;
                    parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(dialog.SelectedPath) + ")");
                }
            });
        }
    }

    public partial class JSSettingsQTiket
    {
        private FSettings parentForm;
    }

    public partial class JSSettingsQuestion
    {
        private FSettings parentForm;
    }
}
