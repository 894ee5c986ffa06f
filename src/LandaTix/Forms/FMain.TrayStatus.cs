/*
 * Manages how the main window shows, hides and closes, and how the tray icon reflects the
 * operator's login status. Closing the window is intercepted and turned into hiding to the tray
 * unless SysShutDown is set. SystemStop sets that flag before calling Close, so the FormClosing
 * handler takes its shutdown branch instead. Tray menu items send status changes and logout to the
 * embedded page through ExecuteJavascript, and show or hide the window through ShowMain. Exit and
 * Logout both go through SystemStop.
 */
using Mi.UI;
using System;
using System.Windows.Forms;
using LandaTix.Code;
using CefSharp;
using LandaTix.Code.Common;
using CefSharp.WinForms;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        /// <summary>
        /// Returns true if the form, or any MDI child at any depth, has focus. It recurses into
        /// each child and stops at the first focused one.
        /// </summary>
        private bool CheckFocus(Form c)
        {
            var isFocus = false;
            if (c.Focused)
            {
                isFocus = true;
            }
            if (c.MdiChildren.Length > 0)
            {
                var i = 0;
                while (!isFocus && i < c.MdiChildren.Length)
                {
                    isFocus = CheckFocus((Form)c.MdiChildren[i]);
                    i++;
                }
            }
            return isFocus;
        }
        /// <summary>
        /// Brings the main window forward in one of three ways. If it is neither active nor
        /// activated, it is shown. If it is active but minimized, CurrentWindowState is restored.
        /// If it is only inactive, it is activated and maximized.
        /// </summary>
        private void PopMainWin()
        {
            try
            {
                if (!MainIsActive() && !IsActivated)
                {
                    ShowMain(false);
                }
                else if (MainIsActive() && WindowState.Equals(FormWindowState.Minimized))
                {
                    WindowState = CurrentWindowState;
                }
                else if (!MainIsActive())
                {
                    Activate();
                    WindowState = FormWindowState.Maximized; //窗口最大化
                }
                try
                {
                    //调用windows提供的api弹出主窗会强制让主窗最大化显示
                    var wHWND = WinAPI.FindWindow(null, Config.AccountID + "-" + Config.OperatorName);
                    // A zero handle means no window with that title was found, so the foreground
                    // call is skipped. Failures of this lookup are swallowed and do not stop the
                    // steps below.
                    if (!wHWND.Equals(0))
                    {
                        WinAPI.SetForegroundWindow(wHWND);
                    }
                }
                catch { }
                var isTop = !TopMost;
                // If focus is already somewhere in the window tree, such as on a popup child, it
                // returns before the TopMost toggle so focus is not taken from it.
                if (CheckFocus(this))
                {
                    //popup child form
                    return;
                }
                // TopMost is set briefly, and only when it was off, so BringToFront lifts the
                // window above others. It is then cleared so the window does not stay on top.
                if (isTop == true) TopMost = true;
                BringToFront();
                IsActivated = true;
                TopMost = false;

            }
            catch (Exception e)
            {
                LogHelper.Log("FMAIN.PopMainWin:" + e.ToString());
            }
        }

        private void SetNotifyIcon()
        {
            SetLoginStatus();
        }

        /// <summary>
        /// Maps Config.LoginStatus to the tray icon. Any value not matched below falls back to the
        /// default logo.
        /// </summary>
        private void SetLoginStatus()
        {
            try
            {
                var loginStatus = (Code.Enums.EnumOperatorStatus)Config.LoginStatus;

                if (loginStatus == Code.Enums.EnumOperatorStatus.online)
                {
                    notifyIconMain.Icon = Res.Editon.Logo;
                }
                else if (loginStatus == Code.Enums.EnumOperatorStatus.leave)
                {
                    notifyIconMain.Icon = Res.Editon.LogoAway;
                }
                else if (loginStatus == Code.Enums.EnumOperatorStatus.busy)
                {
                    notifyIconMain.Icon = Res.Editon.LogoBusy;
                }
                else if (loginStatus == Code.Enums.EnumOperatorStatus.offline)
                {
                    notifyIconMain.Icon = Res.Editon.LogoOffline;
                }
                else if (loginStatus == Code.Enums.EnumOperatorStatus.hide)
                {
                    notifyIconMain.Icon = Res.Editon.LogoHide;
                }
                else
                {
                    notifyIconMain.Icon = Res.Editon.Logo;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.csSetLoginStatusf + ex.ToString());
            }
        }

        private void FMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // During normal use, closing only minimizes and hides the window to the tray.
            // Cancelling keeps the form alive.
            if (!SysShutDown)
            {
                WindowState = FormWindowState.Minimized;
                Hide();
                e.Cancel = true;
            }
            else
            {
                // On shutdown, it releases resources, stops both timers and disposes the tray icon
                // before flagging the application to exit.
                LiberayResource();
                timerTask.Stop();
                timerGeneral.Stop();
                notifyIconMain.Dispose();
                Program.EXIT_APP = true;
            }
        }

        /// <summary>
        /// With toggle set, it flips visibility: a hidden window is shown, restored to
        /// CurrentWindowState and activated, while a visible one is hidden. Without toggle, it
        /// always shows and activates.
        /// </summary>
        private void ShowMain(bool toggle = false)
        {
            try
            {
                if (toggle)
                {
                    var res = !Visible;
                    if (res)
                    {
                        Visible = true;
                        WindowState = CurrentWindowState;
                        Show();
                        Activate();
                        IsActivated = true;
                        BringToFront();
                    }
                    else
                    {
                        Hide();
                    }
                }
                else
                {
                    if (!Visible)
                    {
                        Visible = true;
                    }
                    WindowState = CurrentWindowState;
                    Show();
                    Activate();
                    IsActivated = true;
                    BringToFront();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.ShowMainf + ex.ToString());
            }
        }

        private void SystemStop()
        {
            try
            {
                // The flag must be set before Close, or FormClosing would cancel the close and
                // just hide the window.
                SysShutDown = true;
                this.Close();
                if (_SynchData != null)
                {
                    _SynchData.Stop();
                    _SynchData = null;
                }
                LiberayResource();
                // Unsubscribes from the global events so they no longer call into this stopped
                // form.
                AppGlobal.FastReplySynchCompleted -= AppGlobal_FastReplySynchCompleted;
                AppGlobal.OnSettingUpdate -= AppGlobal_OnSettingUpdate;
                timerTask.Stop();
                timerGeneral.Stop();
                Text = "正在退出...";
                // Removing the context menu leaves the tray icon with no actions while exiting.
                notifyIconMain.ContextMenuStrip = null;
                notifyIconMain.Icon = Res.Editon.Logo;
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.SystemStopf + ex.ToString());
            }
        }

        public void Logout(bool switchlogin = false)
        {
            SystemStop();
            // The switchlogin field is set through an asynchronous delegate call after SystemStop
            // has run.
            new Action(() =>
            {
                this.switchlogin = switchlogin;
            }).BeginInvoke(null, null);
        }

        public void Exit()
        {
            try
            {
                // Skips SystemStop if shutdown has already begun, such as after Logout.
                if (!SysShutDown)
                {
                    SystemStop();
                }
                Application.Exit();
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.Exitf + ex.ToString());
            }
        }

        public void ChangeStatus(Code.Enums.EnumOperatorStatus status)
        {
            // The page call runs through an asynchronous delegate call, not on the calling thread.
            // The page receives the enum's description text, not its numeric value.
            new Action(() =>
            {
                ExecuteJavascript($"wmcIntranet.Operator.SetStatus('{status.GetEnumDescription()}')");
            }).BeginInvoke(null, null);
        }

        private void notifyIconMain_MouseClick(object sender, MouseEventArgs e)
        {
            // Right clicks return here and leave the tray's context menu to handle them.
            if (e.Button.Equals(MouseButtons.Right))
            {
                return;
            }
            ShowMain();
        }

        private void cmsNotify_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The label follows current visibility, matching what ShowMain(true) will do when the
            // item is clicked.
            tsmiShowMain.Text = Visible ? Res.Main.Hide : Res.Main.ShowMain;
        }

        private void tsmiOnline_Click(object sender, EventArgs e)
        {
            ChangeStatus(Code.Enums.EnumOperatorStatus.online);
        }

        private void tsmiLeave_Click(object sender, EventArgs e)
        {
            ChangeStatus(Code.Enums.EnumOperatorStatus.leave);
        }

        private void tsmiBusy_Click(object sender, EventArgs e)
        {
            ChangeStatus(Code.Enums.EnumOperatorStatus.busy);
        }

        private void tsmiHide_Click(object sender, EventArgs e)
        {
            ChangeStatus(Code.Enums.EnumOperatorStatus.hide);
        }

        private void tsmiShowMain_Click(object sender, EventArgs e)
        {
            ShowMain(true);
        }

        private void tsmiLogout_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the window first. The page logout is only requested when CallType is 0.
                ShowMain();
                if (LandaTix.Code.Config.CallType == 0)
                {
                    ExecuteJavascript("wmcIntranet.Account.Logout()");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.tsmiLogoutf + ex.ToString());
            }
        }
    }
}
