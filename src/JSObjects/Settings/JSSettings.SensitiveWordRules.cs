/*
 * Methods the embedded browser page calls to drive the settings screens: the anti-colon IP list,
 * the anti-block address list, sensitive words, working hours, work order types and rules, and
 * single setting updates. Every method except updateSetting follows one pattern. It takes the
 * page's JavaScript callback and runs its work inside a delegate passed to Program.main.Invoke.
 * That delegate passes the page's string to the matching ApiUtils method, sends the returned
 * string back through the callback, and then disposes the callback. The only state they share is
 * Program.main and the ApiUtils calls; no method here depends on another having run first.
 */
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 防冒号用户名登录

        /// <summary>
        /// 防冒号用户名登录 - 添加IP
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addIpBlack(IJavascriptCallback callback, string param)
        {
            // When the callback is null or already disposed, nothing runs at all: ApiUtils is not
            // called, so the IP entry is not added and the page gets no reply.
            if (callback != null && !callback.IsDisposed)
            {
                // The ApiUtils call, the reply and the disposal all run inside this one delegate,
                // in that order, so the reply always carries the result of this call.
                Program.main.Invoke(new Action(() =>
                {
                    // The cast does nothing because param is already a string; the page's text is
                    // passed through unchanged and ApiUtils produces the whole reply text.
                    string json = ApiUtils.AddAntiColon((string)param);
                    // ExecuteAsync calls the page's function with the returned text as its
                    // argument. The task it returns is not awaited, so Dispose on the next line
                    // follows as soon as the call has been queued.
                    callback.ExecuteAsync(json);
                    // Disposing makes the callback single-use, so the page must pass a fresh
                    // function with every request.
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 防冒号用户名登录 - 编辑IP
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void editIpBlack(IJavascriptCallback callback, string param)
        {
            // Same guard as addIpBlack: a null or disposed callback means the edit is not sent at
            // all.
            if (callback != null && !callback.IsDisposed)
            {
                // Same hand-off as addIpBlack; only the ApiUtils method differs.
                Program.main.Invoke(new Action(() =>
                {
                    string json = ApiUtils.EditAntiColon((string)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 防冒号用户名登录 - 删除IP
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void delIpBlack(IJavascriptCallback callback, string param)
        {
            // A null or disposed callback skips the delete entirely, not just the reply.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The delete result text from ApiUtils goes back to the page unchanged.
                    string json = ApiUtils.DelAntiColon((string)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        #endregion

        #region 防屏蔽

        /// <summary>
        /// 防屏蔽窗口 - 页面初始化
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void antiBlockInit(IJavascriptCallback callback)
        {
            // Initialisation takes no input from the page; the guard alone decides whether
            // ApiUtils is called.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // AntiBlockInit gets no argument; everything the page shows comes from its
                    // returned text.
                    string json = ApiUtils.AntiBlockInit();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 防屏蔽窗口 - 保存地址
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="jsarray"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void antiBlockSaveUrls(IJavascriptCallback callback, string jsarray)
        {
            // The saved list arrives as one string named jsarray and is not parsed here; a null or
            // disposed callback means nothing is saved.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The whole string goes to AntiBlockSaveUrls as it was received.
                    string json = ApiUtils.AntiBlockSaveUrls((string)jsarray);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }
        #endregion

        #region 敏感词管理

        /// <summary>
        /// 敏感词管理 - 页面初始化
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sensitiveWordInit(IJavascriptCallback callback)
        {
            // As in the other initialisers, a null or disposed callback stops the ApiUtils call
            // from being made.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    string json = ApiUtils.SensitiveWordInit();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }
        /// <summary>
        /// 敏感词管理 - 获取敏感词列表
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sensitiveWordGetList(IJavascriptCallback callback, string json)
        {
            // Unlike the initialiser above, this method makes no null or disposed check, so
            // ApiUtils is always called and the callback is then used, whatever its state; the
            // page must pass a live function.
            Program.main.Invoke(new Action(() =>
            {
                // The json argument is the page's query text, passed through unchanged; the list
                // comes back as the reply string.
                string str = ApiUtils.SensitiveWordGetList((string)json);
                callback.ExecuteAsync(str);
                callback.Dispose();
            }));
        }

        /// <summary>
        /// 敏感词管理 - 删除敏感词
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sensitiveWordDel(IJavascriptCallback callback, string param)
        {
            // No guard here either: the delete is always sent to ApiUtils, and only afterwards is
            // the callback used.
            Program.main.Invoke(new Action(() =>
            {
                // The page's param string reaches SensitiveWordDel as it was received.
                string str = ApiUtils.SensitiveWordDel((string)param);
                callback.ExecuteAsync(str);
                callback.Dispose();
            }));
        }

        /// <summary>
        /// 敏感词管理 - 添加敏感词
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sensitiveWordAdd(IJavascriptCallback callback, string param)
        {
            // No guard here either, so the word is added even if the callback cannot carry the
            // reply.
            Program.main.Invoke(new Action(() =>
            {
                string str = ApiUtils.SensitiveWordAdd((string)param);
                callback.ExecuteAsync(str);
                callback.Dispose();
            }));
        }

        /// <summary>
        /// 敏感词管理 - 编辑敏感词
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sensitiveWordEdit(IJavascriptCallback callback, string param)
        {
            // No guard here either, so the edit is sent whatever the callback's state.
            Program.main.Invoke(new Action(() =>
            {
                string str = ApiUtils.SensitiveWordEdit((string)param);
                callback.ExecuteAsync(str);
                callback.Dispose();
            }));
        }
        #endregion

        #region 工作时间
        /// <summary>
        /// 工作时间设置 - 初始化数据
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workingTimeInit(IJavascriptCallback callback)
        {
            // The guard returns here before any ApiUtils call when the callback is null or
            // disposed.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // WorkingTimeInit takes no argument; its returned text is the page's whole
                    // initial data.
                    string json = ApiUtils.WorkingTimeInit();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 工作时间设置 - 保存设置
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workingTimeSaveSettings(IJavascriptCallback callback, string jsarray)
        {
            // The settings arrive as one string named jsarray and are passed on unparsed; a null
            // or disposed callback means nothing is saved.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    string json = ApiUtils.WorkingTimeSaveSettings((string)jsarray);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        #endregion

        /// <summary>
        /// 更新设置
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateSetting(String name, String value)
        {
            // Unlike the other members, this one sends nothing back to the page and is not moved
            // onto the interface thread. The value is converted before it is stored.
            SaveSetting(JsonConvert.SerializeObject(new { setid = name, setval = ConvertSettingValue(value) }), "");
        }



        #region 工单设置
        /// <summary>
        /// 获取工单类型
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetTypes(IJavascriptCallback callback)
        {
            // A null or disposed callback skips the type lookup altogether.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // WorkOrderGetTypes has no input; its text goes straight back to the page.
                    string json = ApiUtils.WorkOrderGetTypes();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 添加工单类型
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderAddType(String param,IJavascriptCallback callback)
        {
            // In the work order methods the page's string comes first and the callback second, the
            // reverse of the earlier groups, so the calling script must pass arguments in that
            // order.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The page's param is forwarded unchanged to WorkOrderAddType.
                    String json = ApiUtils.WorkOrderAddType((String)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 编辑工单类型
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderEditType(String param, IJavascriptCallback callback)
        {
            // A null or disposed callback means the edit is not sent.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // WorkOrderEditType receives the page's string as it was received.
                    String json = ApiUtils.WorkOrderEditType((String)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 删除工单类型
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderDelType(String param, IJavascriptCallback callback)
        {
            // A null or disposed callback means the delete is not sent.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // WorkOrderDelType receives the page's string as it was received.
                    String json = ApiUtils.WorkOrderDelType((String)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// SaveOrder
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderSaveOrder(String param, IJavascriptCallback callback)
        {
            // A null or disposed callback means the order is not saved.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The page's string goes to WorkOrderSaveOrder unchanged; its result text is
                    // the reply.
                    String json = ApiUtils.WorkOrderSaveOrder((String)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 重置工单规则
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderResetOrder(IJavascriptCallback callback)
        {
            // The reset takes no input; the only condition for running it is a usable callback.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // WorkOrderResetOrder gets no argument, so whatever it resets is decided
                    // wholly by ApiUtils.
                    String json = ApiUtils.WorkOrderResetOrder();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 获取工单规则
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderGetParam(IJavascriptCallback callback)
        {
            // A null or disposed callback skips the rule lookup.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The current rules come back as the text returned by WorkOrderGetParam.
                    String json = ApiUtils.WorkOrderGetParam();
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }

        ///<summary>
        ///更新工单规则
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void workOrderSetParam(String param, IJavascriptCallback callback)
        {
            // A null or disposed callback means the rules are not updated.
            if (callback != null && !callback.IsDisposed)
            {
                Program.main.Invoke(new Action(() =>
                {
                    // The new rules string is forwarded unchanged, and the reply is whatever
                    // WorkOrderSetParam returns.
                    String json = ApiUtils.WorkOrderSetParam((String)param);
                    callback.ExecuteAsync(json);
                    callback.Dispose();
                }));
            }
        }
        #endregion
    }
}
