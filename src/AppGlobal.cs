using System;
using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Code
{
    /// <summary>
    /// 全局状态与事件: what the whole client shares (the selected conversation, the operator's
    /// typing state, the highest sequence ids received) and the events the background syncs raise
    /// for the main window.
    /// </summary>
    public static class AppGlobal
    {
        /// <summary>
        /// 当前选中的会话 (visitor id), empty when none is open.
        /// </summary>
        public static string CurrentSelected = string.Empty;

        /// <summary>
        /// 输入状态: above 0 while the operator is typing in the current conversation.
        /// </summary>
        public static int IsInputState = 0;

        public static long MaxCSeqId = 0;
        public static long MaxJSeqId = 0;
        public static long MaxNSeqId = 0;

        /// <summary>
        /// 工单: the most orders one Excel export takes, and whether the work-order quick replies
        /// are on for customers and for operators (JSMain.WorkOrderExport.cs).
        /// </summary>
        public static int WorkOrderExcelExportCount = 10000;
        public static bool IsOpenWorkorderFastReplyForCustomer = true;
        public static bool IsOpenWorkorderFastReplyForService = true;

        public delegate void SynchCompletedHandler(bool success);
        public delegate void SettingUpdateHandler(string name, object value);
        public delegate void DataCompletedHandler(object data);

        public static event SynchCompletedHandler FastReplySynchCompleted;
        public static event SynchCompletedHandler DictsSynchCompleted;
        public static event SettingUpdateHandler OnSettingUpdate;
        public static event DataCompletedHandler OnAutoTranslateCompleted;
        public static event DataCompletedHandler OnNoticeSyncCompleted;

        /// <summary>
        /// 当前用户 (userId: the logged-in operator)
        /// </summary>
        public static class UserInfo
        {
            public static int userId { get { return Config.OperatorID; } }
        }

        /// <summary>
        /// 在界面线程上执行 (the first open window's), waiting for it.
        /// </summary>
        public static void Invoke(Action action)
        {
            System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Count > 0 ? System.Windows.Forms.Application.OpenForms[0] : null;
            if (form != null && form.InvokeRequired)
                form.Invoke(action);
            else
                action();
        }

        public static void FastReplyCompleted(bool success)
        {
            FastReplySynchCompleted?.Invoke(success);
        }

        public static void DictsCompleted(bool success)
        {
            DictsSynchCompleted?.Invoke(success);
        }

        public static void AutoTranslateCompleted(object message)
        {
            OnAutoTranslateCompleted?.Invoke(message);
        }

        public static void NoticeSyncCompleted(object data)
        {
            OnNoticeSyncCompleted?.Invoke(data);
        }

        /// <summary>
        /// 添加会话: a conversation loaded at start goes into the session cache.
        /// </summary>
        public static void AddUserData(SessionItem chat)
        {
            SessionCacheManager.AddSessionItem(chat);
        }

        /// <summary>
        /// 网络异常: level 0, 2 and 3 as the polling's failures pile up.
        /// </summary>
        public static void NetworkError(int level, string message)
        {
            LogHelper.Log("网络连接失败 level=" + level + " " + message);
        }
    }
}
