/*
 * Lets page script read and change the user's settings: the setting list, user config, login
 * password and site config. Every public method queues its work with delegate BeginInvoke and
 * returns at once, so the script call never waits on the network. The short methods hand param to
 * JSSettingBP and pass its result to a named page function through ExecuteScriptAsync. The Begin*
 * methods post param to Config.ServerURL plus a resource path, read a code from the reply, then
 * switch to parentForm's UI thread to run either a success or a failure script.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using CefSharp.WinForms;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    //参数：{"param":Base64(Json格式的字符串)}
    //返回：{"code":"success|error","request":{"param":"xxxxx"},"data":{"xxx":"xxxx"}}
    
    //0.GetMySettingList 获取我的配置信息
    //1.UpdateUserConfig 修改我的账户配置
    //2.ResetPassword 修改我的登录密码
    //3.UpdateSiteConfig 修改我的站点配置

    public partial class JSSettings
    {
        #region 0.GetMySettingList 获取我的配置信息
        /// <summary>
        /// 参数：{"param":Base64(Json格式的字符串)}
        /// 返回：{"code":"success|error","request":{"param":"xxxxx"},"data":{"UserList":[...],"SiteList":[...]}}
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void GetMySettingList(string param)
        {
            // Runs on a thread-pool thread; EndInvoke is never called, so nothing waits for or
            // collects this work.
            Action act = delegate ()
           {
               try
               {
                   var result = JSSettingBP.GetMySettingList(param);
                   ExecuteScriptAsync(parentForm, "GetMySettingListCallback", result);
               }
               catch (Exception ex)
               {
                   // On an exception the page function is not called, so the script gets no reply
                   // at all.
                   LogHelper.Log("JSSettingBP.GetMySettingList\r\n" + ex.ToString());
               }
           };
            act.BeginInvoke(null, null);
        }
        #endregion

        #region 0.GetMySettingList 获取我的配置信息

        /// <summary>
        ///     20160123库构建添加的函数
        ///     0.GetMySettingList 获取我的配置信息
        ///     异步获取我的配置信息
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void BeginGetMySettingList(string param, IJavascriptCallback callback)
        {
            Action act = delegate ()
            {
                // Starts as error, so a non-OK status, a body that is not a JSON object, or an
                // exception all end in the failure branch.
                EnumErrorCode code = EnumErrorCode.error;
                string url = Config.ServerURL + Resources.GetString(Str.GetMySettingList);
                HttpResult result = null;
                JObject jData = null;
                try
                {
                    // param is parsed as JSON text before posting, so it must be JSON; a string
                    // that is not JSON throws here and is logged below.
                    result = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                    bool State = result.StatusCode == HttpStatusCode.OK;
                    if (State)
                    {
                        // Set to success on HTTP 200 only so it is not left at error; the server's
                        // own code field below then replaces it.
                        code = EnumErrorCode.success;
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jData != null)
                    {
                        // The reply's numeric code is cast straight to EnumErrorCode, so a 200
                        // whose body reports error still takes the failure branch.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Resources.GetString(Str._Code)]);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginGetMySettingList_EXCEPTION) + ex.ToString());
                }
                //执行事件
                parentForm.Invoke(new Action(delegate ()
                {
                    if (code == EnumErrorCode.success && jData != null)
                    {
                        // Builds the callback call as prefix, then the reply's data field
                        // serialized on one line, then the closing text.
                        this.parentForm.ExecuteJavascript(Resources.GetString(Str.GetMySettingListCallback) + Newtonsoft.Json.JsonConvert.SerializeObject(jData[Resources.GetString(Str._Data)], Formatting.None) + Resources.GetString(Str._CallbackEnd));
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Resources.GetString(Str.window_) + Setting.String1 + @");");
                    }
                }));
            };
            // This outer delegate only queues act on a second pool thread, so the work takes two
            // hops before it runs.
            Action actevent = delegate ()
            {
                try
                {
                    // This catch covers only the queuing of act; exceptions inside act are caught
                    // by act's own handler.
                    act.BeginInvoke(null, null);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginGetMySettingList_EXCEPTION) + ex.ToString());
                }
                return;
            };
            actevent.BeginInvoke(null, null);
        }
        #endregion



        #region 1.UpdateUserConfig 修改我的账户配置

        /// <summary>
        ///  50.保存验证模式
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void SaveUserConfig(string param)
        {
            Action act = delegate ()
             {
                 // The "Save" entry point calls JSSettingBP.UpdateUserConfig, and its result goes
                 // to the page function SaveUserConfig_Callback.
                 var result = JSSettingBP.UpdateUserConfig(param);
                 ExecuteScriptAsync(parentForm, "SaveUserConfig_Callback", result);
             };
            act.BeginInvoke(null, null);
        }

        /// <summary>
        ///  20160123库构建添加的函数
        ///  1.UpdateUserConfig 修改我的账户配置
        ///  异步修改账户配置
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void BeginUpdateUserConfig(string param, IJavascriptCallback callback)
        {
            Action act = delegate ()
            {
                // The error default means the failure script runs unless a parsed reply reports
                // success.
                EnumErrorCode code = EnumErrorCode.error;
                string url = Config.ServerURL + Resources.GetString(Str.UpdateUserConfig);
                HttpResult temp = null;
                try
                {
                    // As in BeginGetMySettingList, param must be JSON text, not Base64.
                    temp = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                    bool State = temp.StatusCode == HttpStatusCode.OK;
                    // jData is declared inside the try, so the UI delegate below cannot see it and
                    // uses temp instead.
                    JObject jData = null;
                    if (State)
                    {
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(temp.Html) as JObject;
                    }
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Resources.GetString(Str._Code)]);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginUpdateUserConfig_EXCEPTION) + ex.ToString());
                }
                //执行事件
                parentForm.Invoke(new Action(delegate ()
                {
                    // code only changes when jData was parsed, so success here also means the
                    // reply body was a JSON object.
                    if (code == EnumErrorCode.success)
                    {
                        // Serializes the whole HttpResult, not just the data field, and passes it
                        // to the page callback.
                        this.parentForm.ExecuteJavascript(callback, Newtonsoft.Json.JsonConvert.SerializeObject(temp));
                    }
                    else
                    {
                        // The failure script calls a window-level function with the
                        // operation-failed text as its argument.
                        this.parentForm.ExecuteJavascript(Resources.GetString(Str.window_) + Resources.GetString(Str.UpdateUserConfigFail) + @"(" + Resources.GetString(Str.OperationFailed) + @");");
                    }
                }));

            };
            // Same two-step queuing as BeginGetMySettingList; the catch only covers starting act.
            Action actevent = delegate ()
            {
                try
                {
                    act.BeginInvoke(null, null);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginUpdateUserConfig_EXCEPTION) + ex.ToString());
                }
                return;
            };
            actevent.BeginInvoke(null, null);

        }
        #endregion

        #region 2.ResetPassword 修改我的登录密码

        /// <summary>
        /// 20160123库构建添加的函数
        /// 2.ResetPassword 修改我的登录密码
        /// 异步修改登录密码
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void BeginResetPassword(string param, IJavascriptCallback callback)
        {
            Action act = delegate ()
            {
                // The error default sends every failed or unparsed request to the window-level
                // failure script.
                EnumErrorCode code = EnumErrorCode.error;
                string url = Config.ServerURL + Resources.GetString(Str.ResetPassword);

                HttpResult result = null;
                JObject jData = null;
                try
                {
                    // param must be JSON text; a parse failure throws and is logged without any
                    // script being run.
                    result = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(param));
                    bool State = result.StatusCode == HttpStatusCode.OK;
                    if (State)
                    {
                        jData = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jData != null)
                    {
                        // Only a parsed JSON object can change the outcome; any other reply keeps
                        // the error code.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Resources.GetString(Str._Code)]);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginResetPassword_EXCEPTION) + ex.ToString());
                }
                // Switches to the UI thread before answering the page, and blocks this worker
                // until that has run.
                parentForm.Invoke(new Action(delegate ()
                {
                    if (code == EnumErrorCode.success)
                    {
                        // On success this answers through the callback given by the page, passing
                        // only the reply's data field serialized on one line.
                        callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(jData[Resources.GetString(Str._Data)], Formatting.None));
                    }
                    else
                    {
                        // The failure path runs a window-level script instead, so the page
                        // callback is never invoked then.
                        this.parentForm.ExecuteJavascript(Resources.GetString(Str.window_) + Setting.String52 + @");");
                    }
                }));
            };

            // Queues act on another pool thread; exceptions inside act are caught by act itself.
            Action actevent = delegate ()
            {
                try
                {
                    act.BeginInvoke(null, null);
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Resources.GetString(Str.JSSettings_BeginResetPassword_EXCEPTION) + ex.ToString());
                }
                return;
            };
            actevent.BeginInvoke(null, null);

        }

        #endregion

        #region 3.UpdateSiteConfig 修改我的站点配置

        /// <summary>
        /// 3.UpdateSiteConfig 修改我的站点配置
        /// 参数：{"param":Base64(Json格式的字符串)}
        /// 返回：{"code":"success|error","request":{"param":"xxxxx"},"data":{"xxx":"xxxx"}}
        /// </summary>
        /// <param name="param">Base64(Json格式的字符串)</param>
        public void UpdateSiteConfig(string param)
        {
            Action act = delegate ()
            {
                // Unlike the Begin* methods, there is no try here, so an exception from
                // JSSettingBP is not logged.
                var result = JSSettingBP.UpdateSiteConfig(param);
                ExecuteScriptAsync(parentForm, "UpdateSiteConfigCallback", result);
            };
            // Fire-and-forget, like the other entry points; the script gets its answer only
            // through UpdateSiteConfigCallback.
            act.BeginInvoke(null, null);
        }
        #endregion
    }
}
