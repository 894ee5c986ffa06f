/*
 * Shows a small, always-on-top window for one visitor that does not take focus. It sits at the
 * bottom right of the primary screen's working area. The text is rebuilt from SessionCacheManager
 * and SettingCacheManager, and a one-second timer keeps it current. Once Remind.GetTip returns
 * null for the visitor, the next tick closes the window, and closing disposes the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LandaTix.Code;
using LandaTix.Code.Models;

namespace LandaTix.Forms
{
    /// <summary>
    /// 访客提醒窗口: a small window in the bottom right corner showing the visitor, the agent now
    /// serving the visitor and the latest message. It refreshes every second and closes itself
    /// once the visitor's reminder has ended (Remind).
    /// </summary>
    public class RemindWindow : Form
    {
        private readonly string[] info;
        private readonly Label lblInfo = new Label();
        private readonly Timer timerCheck = new Timer();

        /// <param name="info">访客ID，当前客服一行的标题，最新消息一行的标题</param>
        /// <param name="title">窗口标题</param>
        public RemindWindow(string[] info, string title)
        {
            // info must have at least three entries: index 0 is the visitor id, and 1 and 2 are
            // prefixes for the operator and message lines.
            this.info = info;
            this.Text = title;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size(300, 150);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // The right and bottom edges line up with the working area, so the taskbar stays
            // uncovered.
            this.Location = new Point(area.Right - this.Width, area.Bottom - this.Height);
            lblInfo.Dock = DockStyle.Fill;
            lblInfo.Padding = new Padding(8);
            this.Controls.Add(lblInfo);
            timerCheck.Interval = 1000;
            timerCheck.Tick += timerCheck_Tick;
            // The Windows Forms timer ticks on the UI thread, so UpdateInfo and Close need no
            // marshalling.
            timerCheck.Start();
            UpdateInfo();
        }

        //弹出时不抢主窗体的焦点
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public string VisitorId
        {
            get { return info[0]; }
        }

        /// <summary>
        /// 按缓存里的会话和坐席刷新显示（坐席信息改了之后也调用）
        /// </summary>
        public void UpdateInfo()
        {
            SessionItem session = SessionCacheManager.GetSessionItem(VisitorId);
            OperatorItem op = session == null ? null : SettingCacheManager.GetOperatorItem(session.currentoperatorid);
            // friendlyname is preferred, then operatorname; with no session or operator the line
            // shows only its prefix.
            string opname = op == null ? string.Empty : (string.IsNullOrEmpty(op.friendlyname) ? op.operatorname : op.friendlyname);
            lblInfo.Text = string.Join(Environment.NewLine, new string[]
            {
                session == null || string.IsNullOrEmpty(session.nickname) ? VisitorId : session.nickname,
                info[1] + opname,
                info[2] + (session == null ? string.Empty : session.lastmsg),
                Remind.GetTip(VisitorId) ?? string.Empty
            });
        }

        private void timerCheck_Tick(object sender, EventArgs e)
        {
            // A null tip ends the reminder; closing here also stops further refreshes.
            if (Remind.GetTip(VisitorId) == null)
            {
                Close();
                return;
            }
            UpdateInfo();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timerCheck.Dispose();
            base.OnFormClosed(e);
        }
    }
}
