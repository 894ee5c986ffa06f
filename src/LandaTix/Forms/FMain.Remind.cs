/*
 * Keeps at most one reminder window per visitor, found by the visitor ID in info[0]. A second
 * reminder for the same visitor retitles and refreshes the open window instead of stacking a new
 * one. The list holds only windows that are still open.
 */
using System;
using System.Collections.Generic;
using LandaTix.Code.Common;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        //提醒窗口的文字：当前客服、最新消息两行的标题，窗口标题，提示
        private const string RemCurrent = "当前客服：";
        private const string RemNew = "最新消息：";
        private const string RemTtlNewChat = "新对话";
        private const string RemTtlToChat = "对话提醒";
        private const string RemTtlToWait = "排队提醒";
        private const string RemTopless2 = "访客发起了新对话，请及时接待";
        private const string RemTopless3 = "有访客在排队，请及时接待";

        /// <summary>
        /// 对话、排队提醒的倒计时（秒）
        /// </summary>
        private const int MasterToChatCountDown = 30;

        /// <summary>
        /// 打开着的提醒窗口
        /// </summary>
        private readonly List<RemindWindow> AllRemindWindow = new List<RemindWindow>();

        /// <summary>
        /// 弹出访客提醒窗口：info 是访客ID和窗口里两行的标题。一个访客只开一个窗口，已开着的换标题、刷新内容
        /// </summary>
        private void ShowVisitorRemind(string[] info, string title)
        {
            try
            {
                // An empty info array throws here, and the catch below logs it, so no window
                // appears.
                RemindWindow window = AllRemindWindow.Find(w => w.VisitorId == info[0]);
                if (window == null)
                {
                    window = new RemindWindow(info, title);
                    // Removing on close lets a later reminder for the same visitor open a fresh
                    // window rather than find a disposed one.
                    window.FormClosed += (sender, e) => AllRemindWindow.Remove((RemindWindow)sender);
                    AllRemindWindow.Add(window);
                    window.Show();
                }
                else
                {
                    // Only the title comes from the new call; the info the window was built with
                    // is kept.
                    window.Text = title;
                    window.UpdateInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.ShowVisitorRemind:" + ex.ToString());
            }
        }
    }
}
