/*
 * Handles FMain's window behaviour and background upkeep. It remembers the last non-minimized
 * state and drags the window from browser regions marked as draggable. It prunes old sessions from
 * the cache and applies notice and translation results on the UI thread. The designer code builds
 * the tray icon, its status menu and the two timers.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Mi.UI;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.Models.Message;
using LandaTix.Res;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        #region 窗口状态恢复
        private void FMain_SizeChanged(object sender, EventArgs e)
        {
            // Only non-minimized states are remembered, so restoring from the tray brings back
            // normal or maximized rather than minimized.
            if (this.WindowState != FormWindowState.Minimized)
                CurrentWindowState = this.WindowState;
        }
        #endregion

        #region 可拖动区域消息处理
        /// <summary>
        /// Only a left-button press inside the drag handler's region starts a window drag; other
        /// messages pass through untouched.
        /// </summary>
        private void ProcessDragMessage(System.Windows.Forms.Message message)
        {
            if (message.Msg == 0x201)//鼠标左键按下的消息
                if (webBrowser.DragHandler != null)
                {
                    var handler = (DragDropHandler)webBrowser.DragHandler;
                    if (handler.draggableRegion != null)
                    {
                        // For WM_LBUTTONDOWN, lParam packs client x in the low word and y in the
                        // high word, and Point(int) unpacks them the same way.
                        var point = new Point(message.LParam.ToInt32());
                        var ret = handler.draggableRegion.IsVisible(point);
                        if (ret)
                        {
                            // The browser holds mouse capture after the press, and the caption
                            // message below is not acted on until that capture is released.
                            ReleaseCapture();//释放鼠标捕获
                            SendHandleMessage();//发送WM_NCLBUTTONDOWN&HT_CAPTION消息
                        }
                    }
                }
        }
        #endregion

        #region  窗体拖动
        /// <summary>
        /// 窗体拖动
        /// </summary>
        private delegate void SendHandleMessageDelegate();
        /// <summary>
        /// Off the UI thread it invokes SendHandleMessage; on the UI thread it sends the caption
        /// message itself.
        /// </summary>
        private void BeginDragWindow()
        {
            // Handle and SendMessage must be used on the UI thread, so calls from other threads
            // are marshalled there first.
            if (InvokeRequired)
                Invoke(new SendHandleMessageDelegate(SendHandleMessage));
            else
            {
                System.IntPtr fHandle = this.Handle;

                //WM_NCLBUTTONDOWN(0xA1) + HT_CAPTION(2) 的鼠标拖动
                SendMessage(fHandle, 0xA1, 2, 0);
            }
        }
        #endregion

        #region 会话过时处理
        /// <summary>
        /// 过时会话自动移除，腾出空间优先满足 最近的类型以及聊天对象的会话保留状态
        /// </summary>
        private void CheckTimeoutSessions()
        {
            try
            {
                // The setting is read twice. Values below 30 become 30, e.g. 20 becomes 30, while
                // 45 stays 45.
                int minutes = Config.GetLocalSettingValue<int>("CacheTimeoutMinute") < 30 ? 30 : Config.GetLocalSettingValue<int>("CacheTimeoutMinute");//至少保留最近30分钟的会话

                // && binds tighter than ||, so every Chat session is counted, plus other sessions
                // with status not -1 and a set lastaccesstime.
                var para = SessionCacheManager.GetSessionCount(x => x.status != -1 && x.lastaccesstime != DateTime.MinValue || x.status == (int)Code.Enums.EnumVisitorStatus.chat);
                if (para < 500)//小于 500 会话则不进行处理
                    return;

                // Counts of 500–999 are pruned only when CacheTimeoutEnabled is on. Exactly 1000
                // is pruned with the configured window whatever the flag says.
                if (para < 1000 && Config.GetLocalSettingValue<int>("CacheTimeoutEnabled") == 0)//会话数不足1000且未开启过时机制时不处理
                    return;

                // Above 1000 this overrides the 30-minute floor: a setting of 45 becomes 10.
                if (para > 1000)//会话数大于1000时只保留最近10分钟
                    minutes = 10;

                // Uses synced ticks rather than the local clock; zero ticks gives MinValue.
                var now = new DateTime(SynchData.Ticks);
                if (now == DateTime.MinValue)//尚未同步时间则跳过
                    return;

                // Sessions last accessed before the cutoff are cleared. With 1200 sessions the
                // cutoff is now minus 10 minutes.
                var vids = SessionCacheManager.ClearTimeoutSessions(now.AddMinutes(-minutes));

                // Example: 600 sessions with CacheTimeoutEnabled set to 0 return before this
                // point; 800 sessions with it set to 1 prune by the configured window.
                if (vids.Count() == 0)//如果没有缓存项则跳过
                    return;

                this.InvokeOnUiThreadIfRequired(() =>
                {

                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("webcall-sync-msg-sessiom-error:" + ex.ToString());
            }
        }
        #endregion

        #region 消息发送完毕后的回调处理句柄逻辑
        /// <summary>
        /// 消息通知更新赋值
        /// </summary>
        /// <param name="data"></param>
        private void AppGlobal_OnNoticeSyncCompleted(object data)
        {
            try
            {
                // A null payload is skipped. Otherwise the payload is taken as a JObject, and only
                // its "Data" member is re-serialized and passed to the notify instance on the UI
                // thread.
                if (data != null)
                    this.InvokeOnUiThreadIfRequired(() =>
                    {
                        JNotify.frm_notify.GetInstance().ParseData(Newtonsoft.Json.JsonConvert.SerializeObject(((Newtonsoft.Json.Linq.JObject)data)["Data"]));

                    });
            }
            catch (Exception ex)
            {
                LogHelper.Log("webcall-sync-msg-error:" + ex.ToString());
            }
        }

        /// <summary>
        /// 自动翻译完成后的回调处理
        /// </summary>
        /// <param name="obj"></param>
        private void AppGlobal_OnAutoTranslateCompleted(object obj)
        {
            try
            {
                MessageItem msg = obj as MessageItem;
                // A null object or one that is not a MessageItem makes msg null and is skipped.
                if (!string.IsNullOrEmpty(msg?.translate))
                {
                    // The cached message is found by msgid, and only its translate field is
                    // updated.
                    MessageCacheManager.UpdateMessageItem(msg.msgid, new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "translate",msg.translate }
                    });
                    this.InvokeOnUiThreadIfRequired(() =>
                    {

                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("webcall-sync-msg-error:" + ex.ToString());
            }
        }
        #endregion

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the timers, tray icon and context menu created
            // with it in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// timerTask ticks every second; timerGeneral keeps the default Timer interval. Neither is
        /// enabled by this setup. The tray menu lists the four statuses, then a separator, show
        /// main panel, another separator and logout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerTask = new System.Windows.Forms.Timer(this.components);
            this.notifyIconMain = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiOnline = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiLeave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBusy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHide = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiShowMain = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.timerGeneral = new System.Windows.Forms.Timer(this.components);
            this.cmsNotify.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerTask
            // 
            this.timerTask.Interval = 1000;
            this.timerTask.Tick += new System.EventHandler(this.timerTask_Tick);
            // 
            // notifyIconMain
            // 
            this.notifyIconMain.ContextMenuStrip = this.cmsNotify;
            this.notifyIconMain.Text = "聊天客户端";
            this.notifyIconMain.Visible = true;
            this.notifyIconMain.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconMain_MouseClick);
            // 
            // cmsNotify
            // 
            this.cmsNotify.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmsNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOnline,
            this.tsmiLeave,
            this.tsmiBusy,
            this.tsmiHide,
            this.toolStripMenuItem1,
            this.tsmiShowMain,
            this.toolStripMenuItem2,
            this.tsmiLogout});
            this.cmsNotify.Name = "cmsNotify";
            this.cmsNotify.Size = new System.Drawing.Size(176, 188);
            // 
            // tsmiOnline
            // 
            this.tsmiOnline.Image = global::LandaTix.Properties.Resources.online;
            this.tsmiOnline.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiOnline.Name = "tsmiOnline";
            this.tsmiOnline.Size = new System.Drawing.Size(175, 24);
            this.tsmiOnline.Text = "在线";
            this.tsmiOnline.Click += new System.EventHandler(this.tsmiOnline_Click);
            // 
            // tsmiLeave
            // 
            this.tsmiLeave.Image = global::LandaTix.Properties.Resources.leave;
            this.tsmiLeave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiLeave.Name = "tsmiLeave";
            this.tsmiLeave.Size = new System.Drawing.Size(175, 24);
            this.tsmiLeave.Text = "离开";
            this.tsmiLeave.Click += new System.EventHandler(this.tsmiLeave_Click);
            // 
            // tsmiBusy
            // 
            this.tsmiBusy.Image = global::LandaTix.Properties.Resources.busy;
            this.tsmiBusy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiBusy.Name = "tsmiBusy";
            this.tsmiBusy.Size = new System.Drawing.Size(175, 24);
            this.tsmiBusy.Text = "忙碌";
            this.tsmiBusy.Click += new System.EventHandler(this.tsmiBusy_Click);
            // 
            // tsmiHide
            // 
            this.tsmiHide.Image = global::LandaTix.Properties.Resources.hide;
            this.tsmiHide.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsmiHide.Name = "tsmiHide";
            this.tsmiHide.Size = new System.Drawing.Size(175, 24);
            this.tsmiHide.Text = "隐身";
            this.tsmiHide.Click += new System.EventHandler(this.tsmiHide_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(172, 6);
            // 
            // tsmiShowMain
            // 
            this.tsmiShowMain.Name = "tsmiShowMain";
            this.tsmiShowMain.Size = new System.Drawing.Size(175, 24);
            this.tsmiShowMain.Text = "显示主面板";
            this.tsmiShowMain.Click += new System.EventHandler(this.tsmiShowMain_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(172, 6);
            // 
            // tsmiLogout
            // 
            this.tsmiLogout.Name = "tsmiLogout";
            this.tsmiLogout.Size = new System.Drawing.Size(175, 24);
            this.tsmiLogout.Text = "退出";
            this.tsmiLogout.Click += new System.EventHandler(this.tsmiLogout_Click);
            // 
            // timerGeneral
            // 
            this.timerGeneral.Tick += new System.EventHandler(this.timerGeneral_Tick);
            // 
            // FMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1360, 1024);
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = "FMain";
            this.Text = "聊天";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FMain_FormClosing);
            this.Load += new System.EventHandler(this.FMain_Load);
            this.SizeChanged += new System.EventHandler(this.FMain_SizeChanged);
            this.cmsNotify.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
