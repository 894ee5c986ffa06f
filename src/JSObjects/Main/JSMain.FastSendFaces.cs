/*
 * Provides page-facing helpers for the main window's JS bridge: copying images and HTML to the
 * clipboard, saving files and opening function links, one-request senders for each chat message
 * type, and local storage of custom faces and recent image-text links. UI work is marshalled to
 * the parent form's thread with Invoke or BeginInvoke, because dialogs and the clipboard need it.
 * The load methods push slow work to a background delegate and keep the waiting indicator up until
 * the callback finishes. Face and link rows go through MySqlHelper with {n} marks matched to
 * dictionary entries, and BuildIdList makes such marks for id lists.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region 共用接口

        /// <summary>
        /// 复制图片到剪切板
        /// </summary>
        /// <param name="url"></param>
        public void copyImage(string url)
        {
            // Invoke blocks the caller until the clipboard work has finished on the UI thread,
            // where the clipboard has to be used.
            this.parentForm.Invoke((new Action(() =>
            {
                // An existing local file path is copied as given. Anything else is taken as a
                // server-relative path: "/Store/a.png" becomes ServerURL + "/Store/a.png", and the
                // image is fetched from there.
                if (System.IO.File.Exists(url))
                {//复制图片时url表示绝对路径
                    SetImageToClipbord(url);
                }
                else
                {
                    url = Config.ServerURL + url;
                    Clipboard.SetImage(ImageHelper.GetImageFromUrl(url));
                }
            })));
        }

        #endregion

        #region 图片复制功能

        /// <summary>
        /// 拷贝内容到剪切板 - CopyHtmlToClipBoard
        /// </summary>
        /// <param name="htmlFragment"></param>
        public void CopyHtmlToClipBoard(string htmlFragment)
        {
            // The header follows the Windows clipboard HTML format, which gives four byte offsets
            // into the whole payload. Each offset is padded to ten digits, so the header length
            // stays the same whatever the numbers are.
            string task = @"Version:0.9
StartHTML:{0:0000000000}
EndHTML:{1:0000000000}
StartFragment:{2:0000000000}
EndFragment:{3:0000000000}
";
            string htmlStart =
    @"<!DOCTYPE>
<HTML>
<HEAD>
<META http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"">
<TITLE>HTML Fragment From Somewhere</TITLE>
</HEAD>
<BODY>
<!--StartFragment -->
";
            string htmlEnd = @"
<!--EndFragment-->
</BODY>
</HTML>
";
            // Formatting with zeros gives a header of exactly the byte length the real one will
            // have, so its size can be measured before the offsets are known.
            string emptyHeader = string.Format(task, new object[] { 0, 0, 0, 0 });

            // Offsets count UTF-8 bytes, not characters, so each Chinese character in the fragment
            // moves the later offsets by three.
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            //计算各部分的字节长度
            int q = enc.GetByteCount(emptyHeader);
            int i = enc.GetByteCount(htmlStart);
            int k = enc.GetByteCount(htmlFragment);
            int j = enc.GetByteCount(htmlEnd);

            //分别为起始StartHTML、结束EndHTML、起始片段StartFragment、结束片段EndFragment的位置。
            string htmlHeader1 = string.Format(CultureInfo.InvariantCulture, task, new object[] { q, q + i + k + j, q + i, q + i + k }) + htmlStart + htmlFragment + htmlEnd;

            // With a header of q=100 bytes, htmlStart i=200, fragment k=50 and htmlEnd j=40, the
            // header above reads StartHTML 100, StartFragment 300, EndFragment 350 and EndHTML
            // 390.
            DataObject cAndCHtmlDataObject = new DataObject();
            // The payload goes in as a stream of the exact UTF-8 bytes the offsets were counted
            // against.
            cAndCHtmlDataObject.SetData(DataFormats.Html, new System.IO.MemoryStream(enc.GetBytes(htmlHeader1)));
            cAndCHtmlDataObject.SetData(true);
            // The object is built on the calling thread, and only setting the clipboard is
            // marshalled to the form's thread.
            this.parentForm.Invoke(new Action(() => Clipboard.SetDataObject(cAndCHtmlDataObject)));
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="contenttype"></param>
        /// <param name="name"></param>
        public void saveFile(string url, int contenttype, string name)
        {
            try
            {
                // The dialog and the copy run on the UI thread. Invoke rethrows their exceptions
                // here, where they become a tip shown by the form.
                this.parentForm.Invoke((new Action(() =>
                {
                    System.Windows.Forms.SaveFileDialog SaveFiledialog = new SaveFileDialog();
                    SaveFiledialog.FileName = name;
                    if (SaveFiledialog.ShowDialog() == DialogResult.OK)
                    {
                        // A url containing "//" is downloaded from ServerURL + url. Any other
                        // value is taken as a local path and copied, overwriting an existing
                        // target.
                        if (url.Contains(@"//"))
                        {
                            WebClient web = new WebClient();
                            web.DownloadFile(Config.ServerURL + url, SaveFiledialog.FileName);
                        }
                        else
                        {
                            System.IO.File.Copy(url, SaveFiledialog.FileName, true);
                        }
                    }
                })));
            }
            catch (Exception e)
            {
                this.parentForm.LoadTip("保存文件失败:" + e.ToString());
            }
        }

        /// <summary>
        /// 打开一个function 连接
        /// </summary>
        /// <param name="param"></param>
        public void openFunction(string param)
        {
            try
            {
                string url = param;
                // Only the "action" query parameter matters. A url that is not absolute makes new
                // Uri throw, which ends in the error tip.
                string action = HttpUtility.ParseQueryString(new Uri(url).Query)["action"] ?? "";
                // A function link is one whose action starts with "open_fun:":
                // ...?action=open_fun:report gives isFunction true. A missing action is treated as
                // "".
                bool isFunction = action.IndexOf("open_fun:") == 0;
                string action_url = HttpUtility.UrlDecode(action);
                if (isFunction)
                {
                    // Session and user parameters are added only when the form reports at least
                    // one logged-in component. The url already has a query here, since it held the
                    // action, so the extra pairs are joined with "&".
                    if (this.parentForm.GetLoginCpts().Count > 0)
                    {
                        url = url + "&" + string.Join("&", new List<string>() {
                            "__jsessionid=" + Config.SID,
                            "userId=" + Config.AccountID,
                            "userName=" + Config.OperatorName
                        });
                    }
                    // The FrameLoadEnd handler is attached on CEF's UI thread. It detaches itself
                    // on the first main-frame load, so openFun runs once, with the decoded action
                    // escaped as a JavaScript string.
                    Cef.UIThreadTaskFactory.StartNew(delegate
                    {
                        MainApp.mainWebViewForm.browserContainer.Focus();
                        EventHandler<FrameLoadEndEventArgs> handler = null;
                        handler = (s, e) =>
                        {
                            // Loads of sub-frames are ignored; only the main frame's load triggers
                            // the call.
                            if (!e.Frame.IsMain) return;
                            MainApp.mainWebViewForm.browserContainer.FrameLoadEnd -= handler;
                            MainApp.mainWebViewForm.browserContainer.GetMainFrame().ExecuteJavaScriptAsync("openFun('" + HttpUtility.JavaScriptStringEncode(action_url) + "')");
                        };
                        MainApp.mainWebViewForm.browserContainer.FrameLoadEnd += handler;
                    });
                }
                // Every link is opened here, and isFunction tells the window manager whether it is
                // a function link.
                MainApp.WindowManager.Open(url, isFunction);
            }
            catch (Exception e)
            {
                this.parentForm.LoadTip("打开功能项出现了错误" + e.ToString());
            }
        }
        #endregion
        #region 发文本新消息

        /// <summary>
        /// 快速发送文本消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="content"></param>
        private HttpResult fastSend(SessionItem session, string content, string clientmsgid = "")
        {

            // Each fastSend overload posts one message to the visitor of the session. All of them
            // send acceptid (visitorid), sessionType (chatdevice), sessionsender (initiator) and
            // the optional clientmsgid. They return the raw HttpResult for the caller to check.
            string url = Config.ServerURL + "/message/send_txt";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                content = content,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }

        /// <summary>
        /// 快速发送图片消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="model"></param>
        private HttpResult fastSend(SessionItem session, Models.ImageContentModel model, string clientmsgid = "")
        {
            // For an image, its url and ImgName are sent, the latter as filename.
            string url = Config.ServerURL + "/message/send_image";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                url = model.url,
                filename = model.ImgName,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }

        /// <summary>
        /// 快速发送文件消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="model"></param>
        private HttpResult fastSend(SessionItem session, Models.FileContentModel model, string clientmsgid = "")
        {
            // For a file, url, name, FileBreviary and length are sent as url, filename, breviary
            // and size.
            string url = Config.ServerURL + "/message/send_file";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                url = model.url,
                filename = model.name,
                breviary = model.FileBreviary,
                size = model.length,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }

        /// <summary>
        /// 快速发送图文链接消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="model"></param>
        private HttpResult fastSend(SessionItem session, Models.ImgTxtLinkContentModel model, string clientmsgid = "")
        {
            // img1 is sent as the z1 fields and imgs as the z2 fields.
            string url = Config.ServerURL + "/message/send_image_txt_link";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                z1url = model.img1.url,
                z1title = model.img1.title,
                z1link = model.img1.link,
                z2url = model.imgs.url,
                z2title = model.imgs.title,
                z2link = model.imgs.link,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }

        /// <summary>
        /// 快速发送语音消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="model"></param>
        private HttpResult fastSend(SessionItem session, Models.VoiceContentModel model, string clientmsgid = "")
        {
            // playlength goes out as duration and length as size.
            string url = Config.ServerURL + "/message/send_phonetic";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                url = model.url,
                duration = model.playlength,
                size = model.length,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }

        /// <summary>
        /// 快速发送应用卡片消息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="model"></param>
        private HttpResult fastSend(SessionItem session, Models.AppCardContentModel model, string clientmsgid = "")
        {
            // The card's own SessionID and SessionType go out next to the chat session's
            // sessionType. The two keys differ only by letter case in the JSON.
            string url = Config.ServerURL + "/message/send_appcard";
            return HttpModule.HttpPost_WithAuth(url, new
            {
                AppID = model.AppID,
                SessionID = model.SessionID,
                SessionType = model.SessionType,
                AppIcon = model.imgurl,
                AppName = model.AppName,
                AppText = model.title,
                acceptid = session.visitorid,
                sessionType = session.chatdevice,
                clientmsgid = clientmsgid,
                sessionsender = session.initiator
            });
        }


        #endregion

        #region 个人留言回复
        /// <summary>
        /// 获取个人留言回复
        /// </summary>
        public void loadPersonalAutoReply()
        {
            this.parentForm.Invoke(new Action(() =>
            {
                // Runs the page's own loadPersonalAutoReply in the main browser. Nothing is
                // returned to the caller.
                this.parentForm.mainCefBrowser.ExecuteScriptAsync("loadPersonalAutoReply()");
            }));
        }

        /// <summary>
        /// 保存个人留言回复
        /// </summary>
        /// <param name="json"></param>
        public void updatePersonalAutoReply(string json)
        {
            this.parentForm.Invoke(new Action(() =>
            {
                // JsonConvert.ToString with '\'' makes a single-quoted JavaScript string literal,
                // so the JSON text arrives as one escaped string argument: {"a":1} becomes
                // '{"a":1}'.
                this.parentForm.mainCefBrowser.ExecuteScriptAsync("updatePersonalAutoReply(" + JsonConvert.ToString(json, '\'') + ")");
            }));
        }

        /// <summary>
        /// 保存个人留言回复
        /// </summary>
        /// <param name="json"></param>
        public void updatePersonalAutoReplyWithCallback(CefSharp.IJavascriptCallback javascriptCallback, string json,string sender)
        {
            this.parentForm.Invoke(new Action(() =>
            {
                // This runs in the assist browser, not the main one, and passes sender as a second
                // quoted string.
                var result= this.parentForm.assitCefBrowser.EvaluateScriptAsync("updatePersonalAutoReply(" + JsonConvert.ToString(json, '\'') + ","+JsonConvert.ToString(sender, '\'')+")");
                // When the script finishes, its return value is passed to the page's callback if
                // that callback is still alive.
                result.ContinueWith((s)=>{
                    if (javascriptCallback != null && javascriptCallback.IsDisposed == false)
                        javascriptCallback.ExecuteAsync(s.Result.Result);
                });
                
            }));
        } 
        #endregion

        #region 常用表情设置
        /// <summary>
        /// 读取自定义表情
        /// </summary>
        /// <param name="callback"></param>
        public void loadCustomFace(CefSharp.IJavascriptCallback callback)
        {
            // A disposed or missing callback skips everything, including the database query.
            if (callback != null && callback.IsDisposed == false)
            {
                bool isFinish = false;
                MySqlHelper hp = new MySqlHelper();
                // Only this account's faces are read, oldest first by AddTime.
                string sql = "select * From Chat_CustomFace Where Sender={0} order By AddTime";
                var store = hp.Find<Models.CustomFaceModel>(sql, new Dictionary<string, object>() {
                { "Sender", InitData.AccountID},
                }).ToList();
                // The query has already run on the calling thread. The waiting indicator is shown
                // before the slow part is handed to a background delegate.
                this.parentForm.ShowWaitting("正在拉取自定义表情...");
                // BeginInvoke on the delegate runs it on a thread-pool thread, so this method
                // returns before the faces are sent.
                new Action(() =>
                {
                    for (var i = 0; i < store.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(store[i].ID))
                        {
                            // A face with an ID always points to ServerURL/Store/Face/{ID}.gif,
                            // replacing any stored address.
                            store[i].ImgAddress = InitData.ServerURL + "/Store/Face/" + store[i].ID + ".gif";
                        }
                        //没有文件了就保存一次
                        if (store[i].ImgAddress.IndexOf(InitData.ServerURL) == 0
                            && (!System.IO.File.Exists(InitData.AppFileLocalPath + "\\Face\\" + store[i].ID + ".gif")))
                        {
                            // Only server-hosted faces are cached. When the address starts with
                            // ServerURL and AppFileLocalPath\Face\{ID}.gif does not exist, the
                            // image is downloaded and written there. A null download leaves no
                            // file, so the next load tries again.
                            var data = DownLoadFile.DownloadFile(store[i].ImgAddress);
                            if (data != null)
                            {
                                var facefilepath = InitData.AppFileLocalPath + "\\Face\\" + store[i].ID + ".gif";
                                System.IO.File.WriteAllBytes(facefilepath, data);
                            }
                        }
                    }
                    var result = JsonConvert.SerializeObject(store);
                    var execResult = callback.ExecuteAsync(result);
                    // Checks every 100 ms until the page's callback has completed, so the waiting
                    // indicator is hidden only after the page has the list.
                    do
                    {
                        isFinish = execResult.IsCompleted;
                        System.Threading.Thread.Sleep(100);
                    } while (!isFinish);
                    this.parentForm.HiddenWaitting();
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// 添加自定义表情
        /// </summary>
        /// <param name="callback"></param>
        public void addCustomFace(CefSharp.IJavascriptCallback callback)
        {
            // The whole flow, including the file dialog and the upload call, runs on the form's UI
            // thread.
            this.parentForm.Invoke(new Action(() =>
            {
                MySqlHelper hp = new MySqlHelper();
                OpenFileDialog fdlg = new OpenFileDialog();
                fdlg.Title = "请选择图片";
                fdlg.Filter = "图像文件(*.gif)|*.gif|图像文件(*.*)|*.*";
                if (fdlg.ShowDialog() == DialogResult.OK)
                {
                    var data = System.IO.File.ReadAllBytes(fdlg.FileName);
                    // The chosen file is identified by the MD5 of its bytes as 32 lowercase hex
                    // digits, two per byte: byte 0x0A gives "0a".
                    var md5Value = "";
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        var tmpHashBytes = md5.ComputeHash(data);
                        foreach (var item in tmpHashBytes)
                        {
                            md5Value += item.ToString("x2");
                        }
                    }
                    string sql1 = "select * From Chat_CustomFace Where ID={0}";
                    var store1 = hp.Find<Models.CustomFaceModel>(sql1, new Dictionary<string, object>() {
                        { "ID", md5Value}
                    }).ToList();
                    // A stored row with this hash as ID is rejected with success false, and the
                    // callback is answered at once with nothing uploaded.
                    if (store1.Count > 0)
                    {
                        var n = new
                        {
                            success = false,
                            msg = "表情已存在！",
                            data = "{}"
                        };
                        var serInfo = JsonConvert.SerializeObject(n);
                        callback.ExecuteAsync(serInfo);
                        return;
                    }
                    // The server address is read from the System_Config table. The image is
                    // uploaded under the fixed name D.gif with the account and session fields.
                    this.parentForm.UploadData(InitData.DataSql.SelectSingleRowData("select * from System_Config", "ServerURL").ToString() + "/message/send_image", null, data, "D.gif", new
                    {
                        AccountID = InitData.AccountID,
                        Jsessionid = InitData.Jsessionid,
                        MessageImagePath = ""
                    }, (obj) =>
                       {
                           // Runs when the upload completes. The reply's Obj becomes the new row's
                           // ID and is appended to the server address to form ImgAddress.
                           Models.CustomFaceModel param = new Models.CustomFaceModel();
                           var uploadData = JsonConvert.DeserializeObject<dynamic>(obj.ToString());
                           param.ID = uploadData.Obj;
                           param.ImgAddress = InitData.DataSql.SelectSingleRowData("select * from System_Config", "ServerURL").ToString() + "/" + uploadData.Obj;

                           //发送成功之后 保存数据
                           string sql = "insert into Chat_CustomFace VALUES({0},{1},{2},{3})";
                           // The insert goes through Find with its four values in column order.
                           // The saved face is then sent to the page.
                           hp.Find<Models.CustomFaceModel>(sql, new Dictionary<string, object>() {
                                { "ID", param.ID},
                                { "ImgAddress", param.ImgAddress},
                                { "Sender", InitData.AccountID},
                                { "AddTime", DateTime.Now}
                           });
                           callback.ExecuteAsync(JsonConvert.SerializeObject(param));
                       });
                }
            }));
        }

        /// <summary>
        /// 删除自定义表情
        /// </summary>
        /// <param name="callback"></param>
        public void deleteCustomFace(CefSharp.IJavascriptCallback callback, string ids)
        {
            // BeginInvoke queues the delete on the UI thread and returns without waiting.
            this.parentForm.BeginInvoke(new Action(() =>
            {
                MySqlHelper hp = new MySqlHelper();
                var idParams = new Dictionary<string, object>();
                // The ids become bound parameters through BuildIdList: "a,b" gives "IN ({0},{1})".
                string sql1 = "DELETE FROM Chat_CustomFace Where ID in " + BuildIdList(ids, idParams);
                hp.Find<Models.CustomFaceModel>(sql1, idParams);
                // The page gets its ids back once the delete has run.
                callback.ExecuteAsync(String.Join(",", ids));
            }));
        }
        #endregion

        #region 图文链接相关
        /// <summary>
        /// Same flow as loadCustomFace, without downloads. This account's recent image-text links
        /// go to the callback, newest CreateDate first, while the waiting indicator is shown.
        /// </summary>
        public void loadImgTxtLink(CefSharp.IJavascriptCallback callback)
        {
            if (callback != null && callback.IsDisposed == false)
            {
                bool isFinish = false;
                MySqlHelper hp = new MySqlHelper();
                string sql = "select * From Chat_RecentlyImgTxtLink Where Sender={0} order By CreateDate desc";
                var store = hp.Find<Models.ImgTxtLinkContentModel>(sql, new Dictionary<string, object>() {
                { "Sender", InitData.AccountID}
                }).ToList();
                this.parentForm.ShowWaitting("正在拉取图文链接消息...");
                new Action(() =>
                {
                    var result = JsonConvert.SerializeObject(store);
                    var execResult = callback.ExecuteAsync(result);
                    // Held until the callback completes, so the indicator is hidden only then.
                    do
                    {
                        isFinish = execResult.IsCompleted;
                        System.Threading.Thread.Sleep(100);
                    } while (!isFinish);
                    this.parentForm.HiddenWaitting();
                }).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Same as deleteCustomFace, but on Chat_RecentlyImgTxtLink.
        /// </summary>
        public void deleteImgTxtLink(CefSharp.IJavascriptCallback callback, string ids)
        {
            this.parentForm.BeginInvoke(new Action(() =>
            {
                MySqlHelper hp = new MySqlHelper();
                var idParams = new Dictionary<string, object>();
                string sql1 = "DELETE FROM Chat_RecentlyImgTxtLink Where ID in " + BuildIdList(ids, idParams);
                hp.Find<Models.CustomFaceModel>(sql1, idParams);
                callback.ExecuteAsync(String.Join(",", ids));
            }));
        }

        public void addImgTxtLink(CefSharp.IJavascriptCallback callback, string json)
        {
            this.parentForm.Invoke(new Action(() =>
            {
                MySqlHelper hp = new MySqlHelper();
                // Any stored link with the same six values is deleted first, whatever its Sender,
                // so the insert leaves a single copy of it.
                string sql1 = "DELETE FROM Chat_RecentlyImgTxtLink Where img1URL={0} and img1Title={1} and img1Link={2} and img2URL={3} and img2Title={4} and img2Link={5}";
                // The page's JSON must carry both img1 and imgs objects, since every field below
                // reads from them.
                var param = JsonConvert.DeserializeObject<Models.ImgTxtLinkContentModel>(json);
                hp.Find<Models.ImgTxtLinkContentModel>(sql1, new Dictionary<string, object>() {
                    {"img1URL",param.img1.url},
                    {"img1Title", param.img1.title},
                    {"img1Link",param.img1.link},
                    {"img2URL",param.imgs.url},
                    {"img2Title", param.imgs.title},
                    {"img2Link", param.imgs.link}
                });
                string sql = "insert into Chat_RecentlyImgTxtLink(img1URL,img1Title,img1Link,img2URL,img2Title,img2Link,Sender) VALUES({0},{1},{2},{3},{4},{5},{6})";
                hp.Find<Models.CustomFaceModel>(sql, new Dictionary<string, object>() {
                    {"img1URL",param.img1.url},
                    {"img1Title", param.img1.title},
                    {"img1Link",param.img1.link},
                    {"img2URL",param.imgs.url},
                    {"img2Title", param.imgs.title},
                    {"img2Link", param.imgs.link},
                    {"Sender", InitData.AccountID}
                });
                // An empty string tells the page the link is saved.
                callback.ExecuteAsync("");
            }));
        }
        #endregion

        /// <summary>
        /// Turns a comma-separated id string into a parenthesised list of index marks and adds the
        /// matching values to parameters. Whitespace and surrounding quotes are trimmed and empty
        /// items dropped: "'a', b,,\"c\"" gives "({0},{1},{2})" with ID0=a, ID1=b, ID2=c. Null or
        /// empty input gives "()" with no parameters. Keys start at ID0 on every call, so
        /// parameters must not already hold them, or Add throws.
        /// </summary>
        private static string BuildIdList(string ids, Dictionary<string, object> parameters)
        {
            var items = (ids ?? "").Split(',')
                .Select(x => x.Trim().Trim('\'', '"'))
                .Where(x => x.Length > 0)
                .ToList();
            var marks = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                parameters.Add("ID" + i, items[i]);
                marks.Add("{" + i + "}");
            }
            return "(" + string.Join(",", marks) + ")";
        }

        #region 接口服务

        /// <summary>
        /// These wrappers post the given settings list or parameter to fixed server paths and
        /// return the raw HttpResult unchecked.
        /// </summary>
        public HttpResult GetSystemSettings(List<object> pms)
        {
            string url = Config.ServerURL + ApiCommandHelper.System.GetSystemSettings;
            return HttpModule.HttpPost_WithAuth(url, pms);
        }
        public HttpResult GetSystemSettingsWithCpts(List<object> pms)
        {
            string url = Config.ServerURL + ApiCommandHelper.System.GetSystemSettingsWithCpts;
            return HttpModule.HttpPost_WithAuth(url, pms);
        }
        /// <summary>
        /// Looks up a single parameter at /api/get_system_parameter.
        /// </summary>
        public HttpResult GetSystemSetting(object pm)
        {
            string url = Config.ServerURL + "/api/get_system_parameter";
            return HttpModule.HttpPost_WithAuth(url, pm);
        }

        public HttpResult SaveSystemSettings(List<object> pms)
        {
            string url = Config.ServerURL + ApiCommandHelper.System.SaveSystemSettings;
            return HttpModule.HttpPost_WithAuth(url, pms);
        }

        #endregion  
    }
}
