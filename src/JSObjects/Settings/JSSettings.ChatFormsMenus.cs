/*
 * Exposes settings operations to a CefSharp-hosted page, covering the account and token URL, the
 * menu, chat window, emoticon group and shortcut phrase settings. Most methods hand work to a
 * JSONProxy handler on a thread-pool task, so the browser call returns at once. Results go back
 * through an IJavascriptCallback or a string callback passed through to the handler. Calls that
 * open dialogs or download are marshalled onto the UI thread of parentForm with Invoke.
 * checkTokenUrl is the one method that works here and returns a value: an empty string on success
 * or localized error text.
 */
using System;
using System.Windows.Forms;
using LandaTix.Code.Common;
using CefSharp;
using Newtonsoft.Json;
using LandaTix.Forms;
using LandaTix.Code.Controls;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// JS对象设置
    /// </summary>
    public partial class JSSettings
    {
        #region 账号
        /// <summary>
        /// 获取应用程序
        /// </summary>
        /// <param name="callback"></param>
        public void appletsGetApp(string param, IJavascriptCallback callback)
        {
            // The task is queued only while the JavaScript callback can still run; otherwise the
            // request is dropped without a reply.
            if (callback.CanExecute)
            {
                // Runs on the thread pool so the browser's binding thread is not blocked;
                // ChatFormInit is expected to answer through the callback itself.
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Account.ChatFormInit(callback, param);
                }));
            }
        }
        /// <summary>
        /// 下载Js sdk
        /// </summary>
        /// <param name="param">前端的web reporter server</param>
        public void downloadSDK(string param)
        {
            // Invoke rethrows exceptions raised by the delegate, so a failure in the download, as
            // well as a failure to marshal, ends in this catch and is only logged.
            try
            {
                // Invoke blocks this caller until the download handler has finished on the UI
                // thread of parentForm.
                parentForm.Invoke(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.NativeJsInterface.DownloadJavaScriptPackage(param);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("[JSSettings:downloadSDK]下载下载SDK异常[" + ex.ToString());
            }
        }
        /// <summary>
        /// Async wrapper: the check runs on a pool thread and its string, empty or an error
        /// message, is handed to the callback.
        /// </summary>
        public void checkTokenUrlAsync(string url, IJavascriptCallback callback)
        {
            // The callback gets a single string argument; unlike the other entry points,
            // CanExecute is not checked first.
            System.Threading.Tasks.Task.Run(() => { callback.ExecuteAsync(checkTokenUrl(url)); });
        }

        /// <summary>
        /// Synchronous check of a token URL, returning an empty string on success or a localized
        /// error message.
        /// </summary>
        public string checkTokenUrl(string url)
        {
            // Stays empty when every check passes, so the caller treats an empty string as
            // success.
            string result = string.Empty;
            try
            {
                // A string that is not a valid URL is rejected before any network call, with the
                // wrong-format message.
                if (!LandaTix.ClientCore.UrlHelper.IsUrl(url))
                    result = LandaTix.ClientCore.JSONProxy.NativeJsInterface.GetString("WebChat_initIDWrongFormat");
                else
                {
                    HttpHelper http = new HttpHelper();
                    // Blocking GET; any exception it throws is turned into the connect-server
                    // error by the catch below.
                    string r = http.GET(url);
                    // An empty or null body counts as failing to reach the server.
                    if (!string.IsNullOrEmpty(r))
                    {
                        // A body that is not a JSON object, such as an array or plain text, throws
                        // here and falls through to the connect-server error.
                        JObject data = (JObject)JsonConvert.DeserializeObject(r);
                        // Only the presence of both "code" and "msg" is checked, not their values;
                        // for example {"code":1,"msg":"x"} passes and leaves result empty.
                        if (data["code"] == null || data["msg"] == null)
                            result = LandaTix.ClientCore.JSONProxy.NativeJsInterface.GetString("WebChat_ConnectServerError");
                    }
                    else
                        result = LandaTix.ClientCore.JSONProxy.NativeJsInterface.GetString("WebChat_ConnectServerError");
                }
            }
            catch (Exception ex)
            {
                // Every exception gives the same connect-server message, so the caller cannot tell
                // a bad response from a network failure.
                result = LandaTix.ClientCore.JSONProxy.NativeJsInterface.GetString("WebChat_ConnectServerError");
                LogHelper.WriteLog("[JSSettings:checkTokenUrl] 校验token url出错[" + ex.ToString());
            }
            // Either empty or one localized message; no JSON from the server is passed back.
            return result;
        }
        #endregion

        #region 菜单
        /// <summary>
        /// 初始化设置
        /// </summary>
        /// <param name="callback"></param>
        public void buffetMenuInit(IJavascriptCallback callback)
        {
            // Unlike appletsGetApp, a null callback is guarded here and the request is ignored.
            if (callback != null && callback.CanExecute)
            {
                // The settings handler replies through the callback from the pool thread.
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.buffetMenuInit(callback);
                }));
            }
        }
        /// <summary>
        /// 菜单load设置
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="op">add addrow </param>
        public void buffetMenuLoadSettings(IJavascriptCallback callback,string op)
        {
            // op is passed through unchanged to choose the load mode, with add and addrow being
            // the documented values.
            if (callback != null && callback.CanExecute)
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.buffetMenuLoadSettings(callback, op);
                }));
            }
        }
        /// <summary>
        /// 菜单保存设置
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="jsarray"></param>
        /// <param name="op"></param>
        public void buffetmenuSaveSettings(IJavascriptCallback callback,string jsarray,string op)
        {
            // jsarray is forwarded as a raw string; parsing and checking it are left to the
            // settings handler.
            if (callback != null && callback.CanExecute)
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.buffetmenuSaveSettings(callback, jsarray, op);
                }));
            }
        }
        /// <summary>
        /// 菜单上传图片
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="istmp"></param>
        /// <param name="thumb"></param>
        public void buffetMenuUploadImage(string callback,int istmp=1,int thumb=0)
        {
            // The upload dialog must be opened on the UI thread, so this blocks until
            // ExecuteUploadDlg returns.
            this.parentForm.Invoke(new Action(delegate
            {
                // thumb is mapped to a bool, so only 1 turns it on: thumb=1 gives true, while 0 or
                // 2 give false.
                LandaTix.ClientCore.JSONProxy.FileTransfer.ExecuteUploadDlg(callback, thumb==1, 20);
            }));
        }
        /// <summary>
        /// 菜单上传语音
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="istmp"></param>
        /// <param name="playlength"></param>
        public void buffetMenuUploadVoice(string callback, int istmp = 1, int playlength = 0)
        {
            // Like the image upload, this is marshalled synchronously onto the UI thread because
            // it opens a dialog.
            this.parentForm.Invoke(new Action(delegate
            {
                // istmp becomes a bool here, with only the value 1 giving true.
                LandaTix.ClientCore.JSONProxy.FileTransfer.ExecuteUpload_Voice(callback, istmp == 1);
            }));
        }
        #endregion

        #region 聊天窗口
        /// <summary>
        /// 初始化窗口设置
        /// </summary>
        /// <param name="callback"></param>
        public void chatFormsInit(IJavascriptCallback callback)
        {
            if (callback != null && callback.CanExecute)
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.chatFormsInit(callback);
                }));
            }
        }
        /// <summary>
        /// 聊天窗口load设置
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="accessway">0:内部  1：外部</param>
        /// <param name="op">addrow</param>
        public void chatFormsLoadSettings(IJavascriptCallback callback, int accessway,string op)
        {
            // accessway is forwarded as given, with 0 for internal and 1 for external; no range
            // check is made here.
            if ((callback != null) && (callback.CanExecute))
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.chatFormsLoadSettings(callback,accessway, op);
                }));
            }

        }
        /// <summary>
        /// 保存聊天窗口设置
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="jsarray"></param>
        /// <param name="accessway">0:内部  1：外部</param>
        /// <param name="op"></param>
        public void chatFormsSaveSettings(IJavascriptCallback callback, string jsarray, int accessway, string op)
        {
            // The save runs off the UI thread; the outcome is reported only through the callback.
            if ((callback != null) && (callback.CanExecute))
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Settings.chatFormsSaveSettings(callback, jsarray,accessway, op);
                }));
            }

        }
        #endregion

        #region 表情管理 
        /// <summary>
        /// 获取剩余表情
        /// </summary>
        /// <param name="callback"></param>
        public void evaluateinitGet(IJavascriptCallback callback)
        {
            // Loads the emoticon data asynchronously; nothing is returned directly to the page.
            if ((callback != null) && (callback.CanExecute))
            {
                System.Threading.Tasks.Task.Run(new Action(delegate
                {
                    LandaTix.ClientCore.JSONProxy.Emoticon.GetEmotionInit(callback);
                }));
            }
        }
        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluateAddGroups(string callback, string json)
        {
            // These emoticon methods take the callback as a string and check nothing before
            // queuing the work.
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                // All four emoticon operations share OnClientMessage_EmotionManage, picked by the
                // first argument: add, upd, del or swapseq.
                LandaTix.ClientCore.JSONProxy.Emoticon.OnClientMessage_EmotionManage("add", json, callback);
            }));
        }
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluateUpd(string callback, string json)
        {
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                LandaTix.ClientCore.JSONProxy.Emoticon.OnClientMessage_EmotionManage("upd", json, callback);
            }));
        }
        /// <summary>
        /// 删除分组
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluateDelGroups(string callback, string json)
        {
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                LandaTix.ClientCore.JSONProxy.Emoticon.OnClientMessage_EmotionManage("del", json, callback);
            }));
        }
        /// <summary>
        /// 交换排序
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluateSwapSeq(string callback, string json)
        {
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                // The swapseq operation reorders groups; the JSON is passed on without being
                // inspected.
                LandaTix.ClientCore.JSONProxy.Emoticon.OnClientMessage_EmotionManage("swapseq", json, callback);
            }));
        }
        #endregion

        #region 快捷短语
        /// <summary>
        /// 快捷短语Get
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluatetypeGetList(string callback, string json)
        {
            // The shortcut phrase handler is picked by an operation string as well, here get.
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                LandaTix.ClientCore.JSONProxy.Shortcut.OnClientMessage_ShorcutManage("get", json, callback);
            }));
        }
        /// <summary>
        /// 快捷短语增加
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void evaluatetypeAdd(string callback, string json)
        {
            // The add operation uses the same handler as get; json holds the new phrase data as
            // received.
            System.Threading.Tasks.Task.Run(new Action(delegate
            {
                LandaTix.ClientCore.JSONProxy.Shortcut.OnClientMessage_ShorcutManage("add", json, callback);
            }));
        }
        #endregion
    }
}
