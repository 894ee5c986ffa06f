using System;
using System.Collections.Generic;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Forms
{
    /// <summary>
    /// 主窗体: members the other pieces of FMain call.
    /// </summary>
    public partial class FMain
    {
        /// <summary>
        /// 切换账号: set by Logout, true when a new login follows; Program.Main reads it once the
        /// window has closed.
        /// </summary>
        internal bool switchlogin;

        /// <summary>
        /// 释放资源: stops the background syncs and the hotkey and detaches the events that
        /// SystemStart attached, so a later SystemStart starts clean.
        /// </summary>
        private void LiberayResource()
        {
            try
            {
                SynchCommonData.StopSyn();
                if (HotKeyScreenShot != null && HotKeyScreenShot.IsRegistered)
                    HotKeyScreenShot.Dispose();
                AppGlobal.FastReplySynchCompleted -= AppGlobal_FastReplySynchCompleted;
                AppGlobal.DictsSynchCompleted -= AppGlobal_DictsSynchCompleted;
                AppGlobal.OnSettingUpdate -= AppGlobal_OnSettingUpdate;
                AppGlobal.OnAutoTranslateCompleted -= AppGlobal_OnAutoTranslateCompleted;
                AppGlobal.OnNoticeSyncCompleted -= AppGlobal_OnNoticeSyncCompleted;
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.LiberayResource:" + ex.ToString());
            }
        }

        /// <summary>
        /// The conversations with these visitors: the cached session, or a new one holding only
        /// the visitor id.
        /// </summary>
        private List<SessionItem> ToObjects(List<string> visitorids)
        {
            List<SessionItem> list = new List<SessionItem>();
            foreach (string id in visitorids)
                list.Add(SessionCacheManager.GetSessionItem(id) ?? new SessionItem { visitorid = id });
            return list;
        }

        /// <summary>
        /// Calls a function of the page with one text argument; wait runs it through the UI thread
        /// before returning.
        /// </summary>
        private void CallJS(string function, string arg, bool wait = true)
        {
            string script = function + "('" + arg + "');";
            if (wait)
                Invoke(new Action(() => ExecuteJavascript(script)));
            else
                ExecuteJavascript(script);
        }
    }
}
