/*
 * Bridges the settings page's JavaScript to backend helpers: each public method is a
 * CefSharp-bound entry that takes a JavaScript callback and, for most, a raw JSON string from the
 * page. Every method follows one path: check that the callback exists and can execute, queue work
 * onto parentForm's UI thread with BeginInvoke, call a singleton helper, hand its result to
 * ExecuteAsync and dispose the callback. Results reach the page only through the callback, never
 * through a return value. Only evaluationServiceInit shapes data itself, parsing the server reply
 * and falling back to defaults.
 */
using System;
using System.IO;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Util;
using LandaTix.Forms;
using Newtonsoft.Json.Converters;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Forms;
using LandaTix.Code.JSObjects.Main;
using FileStream = System.IO.FileStream;
using System.Dynamic;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置窗口的JS调用后台的交互类
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 新客服界面随JS传入的数组对象
        /// </summary>
        private JArray arraytags;

        /// <summary>
        /// 初始化APP设置的接口
        /// </summary>
        /// <param name="callback">回调函数</param>
        public void appAccessInit(IJavascriptCallback callback)
        {
            // When the callback is null or can no longer execute, the method returns without
            // touching any helper, so nothing is read or changed and the page gets no reply.
            if (callback != null && callback.CanExecute)
            {
                // BeginInvoke queues the delegate on the form's UI thread and returns at once, so
                // this method finishes before the helper runs; the reply arrives later through the
                // callback.
                parentForm.BeginInvoke(new Action(delegate
                {
                    // CefSharp turns this anonymous object into a plain JavaScript object whose
                    // keys appinfo, pretag and blacklist match the property names, so renaming a
                    // property changes what the page receives.
                    callback.ExecuteAsync(new
                    {
                        appinfo = SettingAppAccess.Instance().getAppinfos(),
                        pretag = SettingAppAccess.Instance().getPreTags(),
                        blacklist = SettingAppAccess.Instance().getBlackObjects()
                    });

                    // Disposing releases the callback after its single reply has been queued; the
                    // task from ExecuteAsync is not awaited, so a delivery failure is not observed
                    // here.
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 增加对接APP的必须信息回到JS中
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">接口的JSON参数</param>
        public void addappaccess(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // The JSON string goes to addAppInfo untouched, with no parsing or validation
                    // in this class, and whatever addAppInfo returns is sent to the page as is.
                    callback.ExecuteAsync(SettingAppAccess.Instance().addAppInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 修改对接APP的必须信息回到JS中
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">接口的JSON参数</param>
        public void editappaccess(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Same shape as the add path, routed to editAppInfo; the page must send the
                    // JSON that editAppInfo expects, since nothing here adapts it.
                    callback.ExecuteAsync(SettingAppAccess.Instance().editAppInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 删除对接APP的必须信息回到JS中
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">接口的JSON参数</param>
        public void deleteappaccess(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Deletion runs inside the UI-thread delegate like the others, so the window
                    // stays busy until deleteAppInfo returns.
                    callback.ExecuteAsync(SettingAppAccess.Instance().deleteAppInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 提交IP白名单到后台参数
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="json">提交到后台的JSON对象</param>
        public void settingappip(IJavascriptCallback callback, string json)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // SettingWhiteList is reached through getInstance rather than Instance; the IP
                    // white list JSON passes straight through and its result is the reply.
                    callback.ExecuteAsync(SettingWhiteList.getInstance().settingWhiteIp(json));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 初始化提交BCP接口的文档
        /// </summary>
        /// <param name="callback">回调函数</param>
        public void baidubcpInit(IJavascriptCallback callback)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // The reply carries keys and bcps, each filled by its own BCP.Instance() call
                    // in the order written.
                    callback.ExecuteAsync(new
                    {
                        keys = BCP.Instance().getKeys(),
                        bcps = BCP.Instance().getBCPs()
                    });
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 添加BCP链接地址信息
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">JSON参数</param>
        public void addbcpinfo(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Add, edit and delete for BCP entries differ only in which BCP method
                    // receives the JSON string.
                    callback.ExecuteAsync(BCP.Instance().addBcpInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 编辑BCP链接地址信息
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">JSON参数</param>
        public void editbcpinfo(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    callback.ExecuteAsync(BCP.Instance().editBcpInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 删除BCP链接地址信息
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">JSON参数</param>
        public void deletebcpinfo(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    callback.ExecuteAsync(BCP.Instance().deleteBcpInfo(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 请求服务评价相关设置信息
        /// </summary>
        /// <param name="callback">回调函数</param>
        public void evaluationServiceInit(IJavascriptCallback callback)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // initEvaluationSetting returns an HttpResult directly, so the delegate holds
                    // the UI thread until that call returns.
                    HttpResult httpResult = ServerActions.getInstance().initEvaluationSetting();
                    // These defaults are what the page receives when the request reports failure:
                    // disabled, with an empty invite type and message.
                    bool isEnabled = false;
                    string inviteType = "";
                    string messageContent = "";

                    // A code above zero is treated as success; zero or a negative code skips
                    // parsing and keeps the defaults, e.g. code 0 replies isEnabled false,
                    // inviteType "" and messageContent "".
                    if (httpResult.code > 0)
                    {
                        // The as cast yields null when the parsed value is not a JObject, and the
                        // indexing below then throws inside the delegate, so the callback is
                        // neither executed nor disposed.
                        JObject jObject = DynamicJson.Parse(httpResult.json) as JObject;

                        // The token's text is parsed with bool.Parse, which accepts True or False
                        // in any letter case; any other text such as 1 throws.
                        isEnabled = bool.Parse(jObject["data"]["isEnable"].ToString());
                        // ToString on a JSON string token gives its bare text; a missing key makes
                        // the indexer return null and the ToString call throw.
                        inviteType = jObject["data"]["inviteType"].ToString();
                        messageContent = jObject["data"]["messageContent"].ToString();
                    }

                    callback.ExecuteAsync(new
                    {
                        isEnabled = isEnabled,
                        inviteType = inviteType,
                        messageContent = messageContent
                    });
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 访问轨迹信息相关设置
        /// </summary>
        /// <param name="callback">回调函数</param>
        public void infoAccessInit(IJavascriptCallback callback)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Four separate reads from SettingInfoAccess make up the reply: blackic,
                    // blackname, blacksip and stateinfo.
                    callback.ExecuteAsync(new
                    {
                        blackic = SettingInfoAccess.Instance().getBlackIC(),
                        blackname = SettingInfoAccess.Instance().getBlackName(),
                        blacksip = SettingInfoAccess.Instance().getBlackSIP(),
                        stateinfo = SettingInfoAccess.Instance().getStateInfo()
                    });

                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// IM状态相关设置提交到服务端的接口
        /// </summary>
        public void infoAccessSaveSettings(IJavascriptCallback callback, string jsarray)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // The string from the page goes to settingICLogFrequency unchanged, and that
                    // method's result is the reply.
                    callback.ExecuteAsync(SettingInfoAccess.Instance().settingICLogFrequency(jsarray));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 设置访问轨迹中各个状态与分析处理方式的接口
        /// </summary>
        public void infoAccessSaveStateSettings(IJavascriptCallback callback, string jsarray)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // State-to-handling settings travel as one string to settingStateSettings,
                    // apart from the frequency settings handled by infoAccessSaveSettings.
                    callback.ExecuteAsync(SettingInfoAccess.Instance().settingStateSettings(jsarray));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 保存访行分析数据的最小网站密钥
        /// </summary>
        public void dasecretUpdate(IJavascriptCallback callback, string json)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // The secret arrives inside the JSON string and is handed to settingDasecret
                    // without being read here.
                    callback.ExecuteAsync(SettingInfoAccess.Instance().settingDasecret(json));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 提示消息相关设置
        /// </summary>
        /// <param name="callback">回调函数</param>
        public void messageSetInit(IJavascriptCallback callback)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Takes no page input; the reply is whatever getPromptCarryCodes returns from
                    // the HPClient singleton.
                    callback.ExecuteAsync(HPClient.getInstance().getPromptCarryCodes());
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 加入访客黑名单的接口
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">参数JSON对象</param>
        public void blackListPage(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // Adding and removing visitor black list entries go to two different
                    // SettingBlackList methods, and each returns its result directly to the page.
                    callback.ExecuteAsync(SettingBlackList.Instance().addBlackList(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 删除访客黑名单的接口
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">参数JSON对象</param>
        public void delBlackList(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    callback.ExecuteAsync(SettingBlackList.Instance().delBlackList(param));
                    callback.Dispose();
                }));
            }
        }

        /// <summary>
        /// 修改IP黑名单窗口界面中的IP地址对象
        /// </summary>
        /// <param name="callback">回调函数</param>
        /// <param name="param">参数数据</param>
        public void ipBlackPage(IJavascriptCallback callback, string param)
        {
            if (callback != null && callback.CanExecute)
            {
                parentForm.BeginInvoke(new Action(delegate
                {
                    // All IP black list changes from this page go through optIpMessage with the
                    // raw string, so that method alone decides what the JSON asks for.
                    callback.ExecuteAsync(SettingIPBlackList.Instance().optIpMessage(param));
                    callback.Dispose();
                }));
            }
        }
    }
}
