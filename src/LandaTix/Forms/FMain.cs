/*
 * Hosts the chat client's main window. The constructor first runs a modal login dialog and stops
 * if it is not accepted; otherwise it embeds a Chromium browser on the local index.html and
 * exposes a JSMain object to page scripts as JSCSharp. Once the browser is initialized, its
 * Windows messages are routed into this form's WndProc. SystemStart, called after login, wires the
 * SynchData events, seeds the sync sequence ids, starts both timers and loads the server's chat
 * lists into the page through CallJS. Sync successes update the global max sequence ids, while
 * sync errors stop the system, call ShowMain and push a login exception to the page.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects.Main;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

#pragma warning disable 618

namespace LandaTix.Forms
{
    /// <summary>
    ///     聊天工具主窗体
    /// </summary>
    public partial class FMain : Mi.UI.UIForm
    {
        /// <summary>
        /// Set true when login is declined, so a caller can tell the form was never built;
        /// SystemStart clears it, and SynchData_OnError ignores errors while it is true.
        /// </summary>
        public bool SysShutDown;
        /// <summary>
        /// Created only on the first SystemStart call, so its handlers are attached once; later
        /// calls only reset its sequence ids.
        /// </summary>
        private SynchData _SynchData;
        private ChromiumWebBrowser webBrowser;
        private LandaTix.Controls.SystemHotkey HotKeyScreenShot;
        private bool _IsActivated = true;
        private FormWindowState CurrentWindowState = FormWindowState.Maximized;
        /// <summary>
        /// Standard Windows message id for passing data between processes.
        /// </summary>
        public const int WM_COPYDATA = 0x4A;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timerTask;
        private NotifyIcon notifyIconMain;
        private ContextMenuStrip cmsNotify;
        private ToolStripMenuItem tsmiOnline;
        private ToolStripMenuItem tsmiLeave;
        private ToolStripMenuItem tsmiBusy;
        private ToolStripMenuItem tsmiHide;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem tsmiShowMain;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem tsmiLogout;
        private System.Windows.Forms.Timer timerGeneral;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();

        /// <summary>
        ///     标记控件在当前进程是否被激活过 (激活过后才能利用JS操作元素)
        /// </summary>
        private bool IsActivated                                                                                        
        {
            get { return _IsActivated; }
            // Setting false only stores the flag; setting true also clears the tray tooltip and
            // lets SetNotifyIcon choose the tray image again.
            set
            {
                _IsActivated = value;
                if (!_IsActivated) return;
                notifyIconMain.Text = string.Empty;
                SetNotifyIcon(); // 切换托盘图片
            }
        }

        public FMain()
        {
            SysShutDown = false;

            // The login dialog runs before InitializeComponent; if it is not accepted the
            // constructor returns with SysShutDown true and no controls or browser created, so
            // SysShutDown must be checked before the form is shown.
            var LoginSucess = LoginCheck();

            if (!LoginSucess)
            {
                SysShutDown = true;
                return;
            }

            InitializeComponent();

              webBrowser =
                new ChromiumWebBrowser(Path.Combine(Application.StartupPath, "index.html"))
                {
                    Dock = DockStyle.Fill
                };

            // These handlers replace CefSharp's defaults for context menus, popups, drag and drop
            // and requests, and are set before the browser is added to the form.
            webBrowser.MenuHandler = new MenuHandler();
            webBrowser.LifeSpanHandler = new LifeSpanHandler();
            webBrowser.DragHandler = new DragDropHandler();
            webBrowser.RequestHandler = new RequestHandler();

            // Handle message loop events

            webBrowser.IsBrowserInitializedChanged += WebBrowser_IsBrowserInitializedChanged;

            // register stuff

            webBrowser.JavascriptObjectRepository.Register(                                                              
                "JSCSharp", jsMain = new JSMain(this), false, null);

            // Added last, after the handlers are set and JSCSharp is registered, so both are in
            // place when the page first loads.
            Controls.Add(webBrowser);
        }

        private void WebBrowser_IsBrowserInitializedChanged(object sender, IsBrowserInitializedChangedEventArgs args)
        {
            // Only the change to initialized matters; the interceptor hooks Chromium's own window,
            // which exists only then, and forwards each of its messages to this form's WndProc.
            if (args.IsBrowserInitialized)
            {
                // 绑定处理Chromium的Windows消息
                ChromeWidgetMessageInterceptor.SetupLoop(webBrowser, (message) =>                                            
                {
                    WndProc(ref message);
                });
            }
        }

        public void SendHandleMessage()
        {
            // Passes an empty action, so the only effect is whatever SafeAction does around the
            // call.
            webBrowser.SafeAction(() => { });
        }

        /// <summary>
        /// Shows FLogin modally, owned by this form, and returns true only for DialogResult.OK;
        /// Cancel, closing the dialog or any other result count as failure.
        /// </summary>
        private bool LoginCheck()
        {
            bool result;
            var f = new FLogin();
            var dr = f.ShowDialog(this);

            var flag = dr == DialogResult.OK;
            if (!flag)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        ///     窗体加载后初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Maximized while loading; LoadServerCache later sets Normal on the UI thread.
                this.WindowState = FormWindowState.Maximized;

                SetNotifyIcon();

                // Example: account 1001 and operator op1 give "小K客户端 (1001/op1)", the title the
                // login's duplicate check looks for.
                this.Text = string.Format(Res.Main.String8, Res.Editon.AppTitle, Config.AccountID, Config.OperatorName);
                // The tray tooltip uses the same three values with a different format string.
                this.notifyIconMain.Text= string.Format(Res.Main.String26, Res.Editon.AppTitle, Config.AccountID, Config.OperatorName);

            }
            catch (Exception ex)
            {
                Announcement.ShowError(@"系统出现异常." + ex.ToString());
            }
        }

        /// <summary>
        ///     系统开始运行
        /// </summary>
        public void SystemStart(List<string> chatset, List<string> recentchatset, long maxcseqid, long maxjseqid, long maxnseqid)
        {
            try
            {
                //启动同步服务线程
                if (_SynchData == null)
                {
                    // Both OnSuccess handlers run on every success: one records the max sequence
                    // ids, the other is OnReceived_SynchDataSuccess.
                    _SynchData = new SynchData();
                    _SynchData.OnSuccess += SynchData_OnSuccess;
                    _SynchData.OnSuccess += OnReceived_SynchDataSuccess;
                    _SynchData.OnError += SynchData_OnError;                    
                }
                // The caller's max sequence ids are written on every call, including calls that
                // reuse the existing sync instance.
                _SynchData.CSeqId = maxcseqid;
                _SynchData.JSeqId = maxjseqid;
                _SynchData.NSeqId = maxnseqid;
                SysShutDown = false;
                // Intervals are in milliseconds: 30000 gives a 30-second task tick and 500 a
                // half-second general tick.
                timerTask.Interval = 30000;
                timerTask.Start();

                timerGeneral.Interval = 500;
                timerGeneral.Start();

                //是否启动自动更新?
                if (Config.GetLocalSettingValue<int>(CEnv.SETTING_AUTO_UPDATE) == 1)
                {
                    // Runs only when the local setting equals 1, on a background thread so it
                    // neither blocks the UI nor keeps the process alive at exit.
                    var AutoUpdateThread = new Thread(AutoUpdate)
                    {
                        IsBackground = true
                    };

                    AutoUpdateThread.Start();
                }

                //热键登录.
                HotKeyScreenShot_Reg(false);

                // Returns at once, because LoadServerCache does its work asynchronously.
                LoadServerCache(chatset, recentchatset, maxcseqid);

                //系统缓存、同步通用数据
                SynchCommonData.StartSyn();

                //绑定一些 AppGlobal 事件
                AppGlobal.FastReplySynchCompleted += AppGlobal_FastReplySynchCompleted;
                AppGlobal.DictsSynchCompleted += AppGlobal_DictsSynchCompleted;
                AppGlobal.OnSettingUpdate += AppGlobal_OnSettingUpdate;
                AppGlobal.OnAutoTranslateCompleted += AppGlobal_OnAutoTranslateCompleted;
                AppGlobal.OnNoticeSyncCompleted += AppGlobal_OnNoticeSyncCompleted;

                //同步消息队列, then the polling starts
                SynchQueueMessages();
            }
            catch (Exception ex)
            {
                LogHelper.Log("启动服务线程异常" + ex.ToString());
            }
        }


        //自动更新
        private void AutoUpdate()
        {
            try
            {
                var tempDir = Path.Combine(Application.StartupPath, "temp");

                // Returns without further work when the temp folder is missing or no update URL is
                // configured.
                if (!Directory.Exists(tempDir) || string.IsNullOrEmpty(Config.UpdateURL)) return;
            }
            catch (Exception ex)
            {
                Announcement.ShowError(@"更新过程发生异常: " + UtilsHelper.GetFullExceptionMessage(ex));
            }
        }

        /// <summary>
        ///     从服务器加载缓存列表
        /// </summary>
        private void LoadServerCache(List<string> chatset, List<string> recentchatset, long maxcseqid)
        {

            // The body runs through BeginInvoke off the UI thread, so the window-state change goes
            // through Invoke; CallJS is called directly from this thread.
            new Action(() =>
            {
                this.Invoke(new Action(() =>
                {
                    this.WindowState = FormWindowState.Normal;
                }));

                //去重
                var newchatset = chatset == null ? new List<string>() : chatset.Distinct().ToList();
                var chatlists = ToObjects(newchatset);


                var newrecentchatset = recentchatset == null ? new List<string>() : recentchatset.Distinct().ToList();
                var recentlist = ToObjects(newrecentchatset);

                foreach (var chat in chatlists)
                {
                    // Each chat is registered in AppGlobal before the page is told about it.
                    AppGlobal.AddUserData(chat);
                }

                // In every JSON payload, single quotes are replaced with the marker @#$% so the
                // text passed to CallJS carries no single quote.
                CallJS("LoadClients", JsonConvert.SerializeObject(chatlists).Replace("'","@#$%"));
                foreach (var chat in chatlists)
                {                    
                    // For each chat the page gets the client, then at most ten of its cached
                    // messages selected by visitorid.
                    CallJS("AddClient", JsonConvert.SerializeObject(chat).Replace("'", "@#$%"), false);
                    var items = JsonConvert.SerializeObject(MessageCacheManager.GetMessageList(m => m.visitorid == chat.visitorid, true).Take(10)).Replace("'", "@#$%");
                    
                    CallJS("LoadMessageData", items);
                }
                CallJS("LoadClientGroupData", "");

                CallJS("LoadRecentList", JsonConvert.SerializeObject(recentlist).Replace("'", "@#$%"));               
                foreach (var recentchat in recentlist)
                {
                    // Each recent chat goes to SelectUser only after the whole recent list has
                    // been loaded.
                    CallJS("SelectUser", JsonConvert.SerializeObject(recentchat).Replace("'", "@#$%"), false);
                }

                // Receives the original lists, not the deduplicated ones, so repeated ids still
                // reach StartSynClientData.
                SynchCommonData.StartSynClientData(chatset, recentchatset, maxcseqid);

            }).BeginInvoke(null, null);
        }


        /// <summary>
        ///     同步方法执行过程中出错
        /// </summary>
        private void SynchData_OnError(object sender, SynchDataErrorEventArgs e)
        {
            try
            {
                // Errors arriving after shutdown are ignored, so a late error neither stops the
                // system twice nor reports again.
                if (SysShutDown) return;

                SystemStop();

                var error = string.Empty;

                //非法用户登录
                if (e.Error.IndexOf(CEnv.ERROR_INVALID_USER) == 0)
                {
                    error = "https://vendor.example/media/index.htm";
                }
                //失效的token
                else if (e.Error.IndexOf(CEnv.ERROR_INVALID_TOKEN) == 0)
                {
                    error = "失效";
                }
                //账户被冻结
                else if (e.Error.IndexOf(CEnv.ERROR_ACCOUNT_ISDONGJIE) == 0)
                {
                    error = "失效";
                }
                //無資源權限
                else if (e.Error.IndexOf(CEnv.ERROR_ACCOUNT_ISNORESOURCE) == 0)
                {
                    error = "無資源權限";
                }
                else if (e.Error.IndexOf(CEnv.ERROR_CHONGFU) == 0)
                {
                    // For this code and the next, the whole error string, prefix included, is
                    // passed to DecodeBase64.
                    error = EncryptHelper.DecodeBase64(null, e.Error);
                }
                else if (e.Error.IndexOf(CEnv.ERROR_DEC_KEY) == 0)
                {
                    error = EncryptHelper.DecodeBase64(null, e.Error);
                }
                else if (e.Error.IndexOf(CEnv.ERROR_NO_DATABASE) == 0)
                {
                    error = "数据库加载失敗...";
                }
                else
                {
                    error = "服务器响应异常";
                }

                // The chosen text is wrapped as {"exception": text} and serialized compactly,
                // using Consts.DateTimeConverter, into the CC.pushLoginException call.
                var ret1 = new JObject()
                {
                    { "exception", error }
                };

                ShowMain(false);

                ExecuteJavascript("CC.pushLoginException(" + ret1.ToString(Formatting.None, Consts.DateTimeConverter) + ");");
            }
            catch (Exception ex)
            {
                Announcement.ShowError(@"系统出现异常." + ex.ToString());
            }
        }

        /// <summary>
        ///     同步方法执行成功
        /// </summary>
        private void SynchData_OnSuccess(object sender, SynchDataSuccessEventArgs e)
        {
            // Invoke runs the update on the UI thread and blocks the raising thread until it
            // finishes.
            Invoke((Action)delegate
            {
                // Parts are read in the order C, J, N: "120,45,7" sets MaxCSeqId 120, MaxJSeqId 45
                // and MaxNSeqId 7, while "120" updates only the first. An empty string still
                // yields one empty part, which Convert.ToInt64 rejects with a FormatException.
                var sData = e.ResultSeqID.Split(',');

                //获取最大的消息序列号
                if (sData.Length > 0) AppGlobal.MaxCSeqId = Convert.ToInt64(sData[0]);
                if (sData.Length > 1) AppGlobal.MaxJSeqId = Convert.ToInt64(sData[1]);
                if (sData.Length > 2) AppGlobal.MaxNSeqId = Convert.ToInt64(sData[2]);
            });
        }

        /// <summary>
        /// Removes from each non-null target every string found in source; List.Remove drops only
        /// the first match, so with source ["a"] a target ["a","a","b"] becomes ["a","b"]. A null
        /// or empty source leaves every target unchanged.
        /// </summary>
        private void RemoveRepeat(List<string> source, List<string> list1 = null, List<string> list2 = null, List<string> list3 = null)
        {
            if (source == null || source.Count == 0) return;

            foreach (var str in source)
            {
                if (list1 != null && list1.Contains(str))
                {
                    list1.Remove(str);
                }

                if (list2 != null && list2.Contains(str))
                {
                    list2.Remove(str);
                }

                if (list3 != null && list3.Contains(str))
                {
                    list3.Remove(str);
                }
            }
        }
    }
}
