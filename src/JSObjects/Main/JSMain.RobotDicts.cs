/*
 * Exposes methods the web page can call, and each one creates a fresh event object and hands it
 * the page's arguments. Usually it also passes a CefSharp JavaScript callback through which the
 * event replies. Most methods queue the event on the thread pool with Task.Run and return at once,
 * so the page learns of results only through that callback. The image upload and dictionary import
 * methods instead run the event on the parent form's UI thread with Invoke, which blocks the
 * calling thread until the event finishes. Calls share no state here beyond the parentForm field,
 * since each call builds its own event instance.
 */
using CefSharp;
using LandaTix.Code.JSObjects.Main.Event;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 保存应用程度程序配置
        /// HTML5接口功能
        /// </summary>
        public void saveSettingsWithCallback(IJavascriptCallback callback, string jsarray)
        {
            // A missing or no-longer-executable callback ends the call before any work is queued,
            // so the event never runs without a way to reply to the page.
            if (null == callback || !callback.CanExecute) return;

            // Task.Run returns immediately and the task is discarded, so any exception thrown
            // inside execute never reaches the page.
            Task.Run(new Action(() =>
            {
                new SaveSettingEvent().execute(jsarray, callback);
            }));
        }

        public void uploadImageWithCallback(IJavascriptCallback callback, int istmp = 1, int thumb = 1)
        {
            if (null == callback || !callback.CanExecute) return;

            // Control.Invoke marshals onto the form's UI thread and waits for execute to return,
            // so this call does not return to the page until the upload event has completed.
            parentForm.Invoke(new Action(() =>
            {
                // execute takes thumb before istmp, the reverse of this method's parameter order.
                // With the defaults both values are 1.
                new UploadImageEvent().execute(thumb, istmp, callback);
            }));
        }

        /// <summary>
        /// CRM单项获取
        /// </summary>
        public void loadCRMInfo(IJavascriptCallback callback, string visitorid)
        {
            // There is no callback check here, so the event receives the callback exactly as
            // passed, including null or one that can no longer execute.
            Task.Run(new Action(() =>
            {
                new LoadCRMInfoEvent().execute(visitorid, callback);
            }));
        }

        /// <summary>
        /// CRM单项更新
        /// </summary>
        public void saveCRMInfo(string json)
        {
            // This method takes no callback, so the page gets neither a result nor an error from
            // the save.
            Task.Run(new Action(() =>
            {
                new SaveCRMInfoEvent().execute(json);
            }));
        }

        /// <summary>
        /// 加载工单信息
        /// </summary>
        public void loadWorkOrderInfo(IJavascriptCallback callback, string visitorid)
        {
            Task.Run(new Action(() =>
            {
                new LoadWorkOrderInfoEvent().execute(visitorid, callback);
            }));
        }

        /// <summary>
        /// 加载会话信息
        /// </summary>
        public void loadSessionInfo(IJavascriptCallback callback, string visitorid, string sessionid)
        {
            Task.Run(new Action(() =>
            {
                new LoadSessionInfoEvent().execute(visitorid, sessionid, callback);
            }));
        }
        
        /// <summary>
        /// 加载访客详情信息
        /// </summary>
        public void loadHistoryInfo(IJavascriptCallback callback, string visitorid)
        {
            Task.Run(new Action(() =>
            {
                new LoadHistoryInfoEvent().execute(visitorid, callback);
            }));
        }

        /// <summary>
        /// Same thread-pool pattern as loadHistoryInfo but with a different event. Both take only
        /// the visitor id.
        /// </summary>
        public void loadHistoryList(IJavascriptCallback callback, string visitorid)
        {
            Task.Run(new Action(() =>
            {
                new LoadHistoryListEvent().execute(visitorid, callback);
            }));
        }

        /// <summary>
        /// 邀请公共聊天
        /// </summary>
        public void invitePublicChat(IJavascriptCallback callback, string json)
        {
            Task.Run(new Action(() =>
            {
                new InvitePublicChatEvent().execute(json, callback);
            }));
        }
        
        /// <summary>
        /// 机器人关键词初始化
        /// </summary>
        public void robotDictsInit(string param, IJavascriptCallback callback)
        {
            // The robot dictionary methods take param before callback, while the robot QA methods
            // further down take callback first. Calls from the page must match each order.
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotDictsInitEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 机器人添加关键词
        /// </summary>
        public void robotDictsAdd(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotDictsAddEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 机器人编辑关键词
        /// </summary>
        public void robotDictsEdit(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotDictsEditEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 机器人删除关键词
        /// </summary>
        public void robotDictsDel(string param, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotDictsDelEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 机器人导入词条
        /// </summary>
        public void robotDictsImportEntry(IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            // Like the image upload, this runs synchronously on the UI thread rather than on the
            // thread pool, and the page's call waits for it.
            parentForm.Invoke(new Action(() =>
            {
                new RobotDictsImportEntryEvent().execute(callback);
            }));
        }

        /// <summary>
        /// 获取单条问答初始化
        /// </summary>
        public void robotSingleInit(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotSingleInitEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 获取问答类型
        /// </summary>
        public void robotGetQATypes(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotGetQAtypesEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 批量更新问答
        /// </summary>
        public void robotBatchUpdateQA(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotBatchUpdateQAEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 批量删除问答
        /// </summary>
        public void robotBatchDelQA(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotBatchDelQAEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 获取问答列表
        /// </summary>
        public void robotGetQAList(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                // As in every QA method here, the param string is forwarded unchanged, and execute
                // takes param first and callback second whatever order this method declares.
                new RobotGetQAlistEvent().execute(param, callback);
            }));
        }

        /// <summary>
        /// 获取单条问答
        /// </summary>
        public void robotGetSingleQA(IJavascriptCallback callback, string param)
        {
            if (callback == null || !callback.CanExecute) return;

            Task.Run(new Action(() =>
            {
                new RobotGetSingleQAEvent().execute(param, callback);
            }));
        }
    }
}
