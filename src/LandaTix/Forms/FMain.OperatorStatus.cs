/*
 * Handles part of the main window's session handling: changing the operator's status, refreshing
 * the shown operator name, opening a chat in the embedded page, and logging out. The two server
 * calls run on their own background threads, then use BeginInvoke to get back to the UI thread
 * before touching the form. The shared Config values such as LoginStatus, OperatorName and
 * AccountID feed both the window text and the page's JavaScript calls, so each update changes
 * Config first and then redraws from it.
 */
using CefSharp;
using CefSharp.Internals;
using Mi.UI;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Forms
{
    public partial class FMain : UIForm
    {
        /// <summary>
        /// Sends the new status to the server and commits it locally only when the reply's
        /// errorcode is success; on any failure Config.LoginStatus, the stored login item and the
        /// page all keep the old status.
        /// </summary>
        public void ReSetOperatorStatus(EnumOperatorStatus status)
        {
            // The blocking HTTP post runs off the UI thread so the form stays responsive; the
            // thread is started and never joined.
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    string url = Config.ServerURL + "/operators/resetstatus";
                    // The status enum goes out as its integer value in a status field of the
                    // posted body.
                    HttpResult httpResult = LandaTix.Code.HttpModule.HttpPost_WithAuth(url, new { status = (int)status });
                    JObject jUserInfo = null;
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jUserInfo = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jUserInfo != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jUserInfo["errorcode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                                // Config is updated before the local store so the value saved
                                // below and the value later passed to login() are the same.
                                Config.LoginStatus = (int)status;
                                new LocalSettingData().UpdateLocalLoginItem(Config.AccountID, new Dictionary<string, object>() { { "status", Config.LoginStatus } });
                            }
                        }
                    }
                    // The thread can outlive the form, and BeginInvoke needs a live window handle,
                    // so a closed or not-yet-shown form gets no UI update.
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            if (success)
                            {
                                this.SetLoginStatus();
                                // The page's login() receives the new status serialized as a bare
                                // integer, for example login(2).
                                this.ExecuteJavascript("login(" + JsonConvert.SerializeObject(Config.LoginStatus, new JsonSerializerSettings()
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                                }) + ")");
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ReSetOperatorStatus:" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// Runs its UI work through Invoke, which is synchronous, so the caller waits until the
        /// title and page are refreshed; any exception is swallowed without logging.
        /// </summary>
        public void OnUpdateOperatorName()
        {
            try
            {
                OperatorItem item = SettingCacheManager.GetOperatorItem(Config.OperatorID);
                if (item != null)
                {
                    this.Invoke(new Action(() =>
                    {
                        // The window and tray texts are rebuilt only when the cached name differs
                        // from Config.OperatorName, which avoids needless redraws.
                        if (item.id == Config.OperatorID && string.Compare(Config.OperatorName, item.operatorname) != 0)
                        {
                            Config.OperatorName = item.operatorname;
                            this.Text = string.Format(Main.String8, Editon.AppTitle, Config.AccountID, Config.OperatorName);
                            this.notifyIconMain.Text = string.Format(Main.String26, Editon.AppTitle, Config.AccountID, Config.OperatorName);
                        }
                        // The page is refreshed with the full cached operator item whenever one is
                        // found, even if the name did not change.
                        this.ExecuteJavascript("refreshloginitem(" + JsonConvert.SerializeObject(item, Formatting.None) + ")");
                    }));
                }
            }
            catch { }
        }

        /// <summary>
        /// Wraps the position in a JSON object whose result is false and sendflag is true, then
        /// passes it to the page's openchat() on the UI thread.
        /// </summary>
        public void OpenChat(OEXTPosition position)
        {
            try
            {
                JObject data = new JObject();
                data.Add("position", JToken.FromObject(position));
                data.Add("result", false);
                data.Add("sendflag", true);
                this.Invoke(new Action(() =>
                {
                    this.ExecuteJavascript("openchat(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("OpenChat:" + ex.ToString());
            }
        }

        /*返回登录*/
        public void GotoLogon(bool switchlogin)
        {
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    string url = Config.ServerURL + "/user/logout";
                    // The logout post sends no body; its outcome is only logged and does not
                    // change what happens next.
                    HttpResult httpResult = LandaTix.Code.HttpModule.HttpPost_WithAuth(url, null);
                    JObject jResult = null;
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jResult != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jResult["errorcode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // On failure the raw server reply is logged, but the window still goes on to
                    // switch login or exit.
                    if (!success)
                    {
                        LogHelper.Log("GotoLogon:" + httpResult.Html);
                    }
                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            // switchlogin picks between showing the login again in the same
                            // process and ending the application.
                            if (switchlogin)
                            {
                                // The old session's polling, timers and events stop before the
                                // new login; the page's next InitSystem starts them again.
                                if (_SynchData != null) _SynchData.Stop();
                                timerTask.Stop();
                                timerGeneral.Stop();
                                // Resources are released and the window is hidden before
                                // LoginCheck, so the old session is torn down before a new login
                                // is shown.
                                LiberayResource();
                                this.Hide();
                                this.Text = Editon.AppTitle;
                                this.notifyIconMain.Visible = false;
                                // LoginCheck decides the outcome: when it succeeds the form is
                                // shown again for the new account and the page's logout() resets
                                // its state, otherwise the application exits.
                                if (this.LoginCheck())
                                {
                                    this.notifyIconMain.Visible = true;//主窗口返回，图标不可见，需要显示
                                    this.SetNotifyIcon();
                                    this.Text = string.Format(Main.String8, Editon.AppTitle, Config.AccountID, Config.OperatorName);
                                    this.notifyIconMain.Text = string.Format(Main.String26, Editon.AppTitle, Config.AccountID, Config.OperatorName);
                                    this.Show();
                                    this.Activate();
                                    this.ExecuteJavascript("logout()");
                                }
                                else
                                {
                                    this.Exit();
                                }
                            }
                            else
                            {
                                // 这里把应用程序退出。
                                this.Exit();
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // An exception in the request or before the UI dispatch is only logged, so the
                    // form then stays as it was.
                    LogHelper.Log("GotoLogon:" + ex.ToString());
                }
            }).Start();
        }
    }
}
