/*
 * Bridges the main form to its embedded CefSharp page and to an external screenshot helper, and
 * drives its timers. Pressing the configured hotkey runs ScreenShot, which starts ScreenShot.exe
 * with identifying arguments. The helper answers with a WM_COPYDATA message, and WndProc passes a
 * completion name on to OnScreenShotSuccess, which hands the temp-file path to the page. Setting,
 * fast-reply and dictionary sync results also reach the page as JSON through miconn.callfun calls.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using CefSharp;
using static LandaTix.Code.FastReplyCacheManager;
using static LandaTix.Code.SettingCacheManager;
using LandaTix.Code.Models;
using LandaTix.Controls;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// Toggles between maximized and normal and returns the new WindowState as an int, so
        /// restoring a maximized window returns 0 (Normal) and maximizing returns 2 (Maximized).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int MaxNormalSwitch()
        {
            var back = WindowState == FormWindowState.Maximized;

            if (back)
            {
                WindowState = FormWindowState.Normal;
            }
            else
            {
                var scn = Screen.FromControl(this);
                // Before maximizing, the size cap is set to the working area of the screen holding
                // the form. The cap is not cleared when the window is restored.
                MaximumSize = new Size(scn.WorkingArea.Width, scn.WorkingArea.Height);
                WindowState = FormWindowState.Maximized;
            }

            var result = (int)WindowState;

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteJavascript(string script)
        {
            // The script is queued without waiting, and no result or script error comes back to
            // the caller.
            webBrowser.ExecuteScriptAsync(script);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            try
            {
                // For message 0x0011 the copy-data handling is skipped, but the message still goes
                // to base.WndProc below.
                var isEndSessionMsg = m.Msg == 0x0011;
                if (!isEndSessionMsg)
                {
                    var isCopyMsg = m.Msg == WM_COPYDATA;
                    if (isCopyMsg)
                    {
                        COPYDATASTRUCT mystr = new COPYDATASTRUCT();
                        Type mytype = mystr.GetType();
                        // Reads the structure that lParam points to. lpData is then compared as a
                        // string.
                        mystr = (COPYDATASTRUCT)m.GetLParam(mytype);

                        // An exact match on this text logs out, unless SysShutDown is already set.
                        // Texts that only contain the completion marker go to the branch below.
                        var isLogoutMsg = mystr.lpData == "ScreenShotSuccess";
                        if (isLogoutMsg)
                        {
                            if (!SysShutDown)
                                Logout(false);
                        }
                        else if (mystr.lpData.Contains("ScreenShotCompleted"))
                        {
                            // Whatever is left after removing the marker is taken as a file name
                            // in the temp folder. For example, "ScreenShotCompletedabc.png"
                            // becomes "abc.png".
                            OnScreenShotSuccess(mystr.lpData.Replace("ScreenShotCompleted", ""));
                        }
                    }
                }

                // This runs inside the try, so if reading the copy data throws, base.WndProc is
                // skipped for that message and only the log entry remains.
                base.WndProc(ref m);
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.WndProc OnError:" + ex.ToString());
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HotKeyScreenShot_Reg(bool dispose)
        {
            try
            {
                // The setting is expected as "modifiers|key", with both parts positive integers.
                // For example, "3|65" gives Modifiers 3 and Key 65 (Keys.A). Non-numeric parts
                // make int.Parse throw, which is caught and logged below.
                var val = Config.GetLocalSettingValue<string>("HotKeyScreenShot");
                string[] cfgs = null;
                if (!string.IsNullOrEmpty(val))
                    cfgs = val.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                if (cfgs != null && cfgs.Length > 1 && int.Parse(cfgs[0]) > 0 && int.Parse(cfgs[1]) > 0)
                {
                    if (HotKeyScreenShot != null && HotKeyScreenShot.IsRegistered)
                    {
                        HotKeyScreenShot.Dispose();
                        // With dispose true, an already registered hotkey is removed and not
                        // recreated. When nothing is registered, a new hotkey is still created
                        // even if dispose is true.
                        if (dispose)
                            return;
                    }

                    // The Pressed handler is attached before Modifiers and Key are assigned.
                    HotKeyScreenShot = new LandaTix.Controls.SystemHotkey();
                    HotKeyScreenShot.KeyPressed += new EventHandler(HotKeyScreenShot_Pressed);
                    HotKeyScreenShot.Modifiers = (User32.Modifiers)int.Parse(cfgs[0]);
                    HotKeyScreenShot.Key = (Keys)int.Parse(cfgs[1]);
                }
                else if (HotKeyScreenShot != null && HotKeyScreenShot.IsRegistered)
                {
                    HotKeyScreenShot.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.HotKeyScreenShot_Reg OnError:" + ex.ToString());
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HotKeyScreenShot_Pressed(object sender, EventArgs e)
        {
            try
            {
                ScreenShot();
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.HotKeyScreenShot_Pressed OnError:" + ex.ToString());
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnScreenShotSuccess(string name)
        {
            try
            {
                // The completion name is resolved against the same temp folder that ScreenShot
                // passes to the helper.
                var path = Path.GetTempPath();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var dest = Path.Combine(path, name);
                // If the file is missing, the method returns silently and the page is not told.
                if (!File.Exists(dest))
                    return;

                // JavaScriptStringEncode escapes the backslashes and quotes in the Windows path so
                // it fits the single-quoted JS literal.
                var js = "miconn.callfun('onScreenShotSuccess','" + HttpUtility.JavaScriptStringEncode(dest) + "');";
                ExecuteJavascript(js);

            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.OnScreenShotSuccess OnError:" + ex.ToString());
            }


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScreenShot()
        {
            try
            {
                // Without a current selection, nothing is launched.
                if (string.IsNullOrEmpty(AppGlobal.CurrentSelected))
                    return;

                var path = Path.GetTempPath();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var exe = Path.Combine(Application.StartupPath, "ScreenShot.exe");
                if (!File.Exists(exe))
                {
                    LogHelper.Log("FMain.ScreenShot: " + exe + " not found");
                    return;
                }

                // Builds three space-separated arguments: the process name, an encoded identity
                // string, and the encoded temp path. UrlEncode turns spaces into '+', so the last
                // two arguments contain no spaces.
                var args = string.Empty;
                args = args + Process.GetCurrentProcess().ProcessName + " ";
                // The machine name, user name, account ID and operator name are joined with no
                // separator before encoding.
                args = args + HttpUtility.UrlEncode(string.Concat(Environment.MachineName, Environment.UserName, Config.AccountID, Config.OperatorName)) + " ";
                args = args + HttpUtility.UrlEncode(path);

                // The outcome does not come back from this call. It arrives later as WM_COPYDATA
                // in WndProc.
                Mi.Util.OS.Run(exe, args);
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.ScreenShot OnError:" + ex.ToString());
            }
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timerGeneral_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!IsActivated)
                {
                    // The tray icon's Tag acts as the blink state, and a null Tag converts to 0,
                    // which stops blinking. Tag 1 switches to icoUnActivated and sets Tag 2. Any
                    // value above 1 switches back to icoLogining1 and sets Tag 1, so the icon
                    // alternates on each tick while the form is not activated.
                    var flag = Convert.ToInt32(notifyIconMain.Tag);
                    if (flag > 0)
                    {
                        if (flag == 1)
                        {
                            notifyIconMain.Icon = ControlResources.icoUnActivated;
                            notifyIconMain.Tag = 2;
                        }
                        else
                        {
                            notifyIconMain.Tag = 1;
                            notifyIconMain.Icon = ControlResources.icoLogining1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.timerGeneral_Tick OnError:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void timerTask_Tick(object sender, EventArgs e)
        {
            try
            {
                ClearTimeOutSessions();
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.timerTask_Tick OnError:" + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearTimeOutSessions()
        {
            // CheckTimeoutSessions runs through Invoker.Exec rather than being called directly
            // from the tick.
            Invoker.Exec(delegate
            {
                CheckTimeoutSessions();
            });

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppGlobal_OnSettingUpdate(string name, object value)
        {
            try
            {
                var json = new JObject();
                // The page receives an object whose only key is the setting name. A null value
                // stays JSON null; any other value is converted with ToJson first.
                json[name] = value == null ? null : value.ToJson();
                // Unlike the sync handlers below, this calls the browser directly without Invoke.
                webBrowser.ExecuteScriptAsync("miconn.callfun('updateSetting'," + JsonConvert.SerializeObject(json, Formatting.None) + ");");
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.AppGlobal_OnSettingUpdate OnError:" + ex.ToString());
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppGlobal_FastReplySynchCompleted(bool success)
        {
            try
            {
                var json = new JObject();
                json["success"] = success;
                // On failure the page gets only {"success":false}, with no data or group.
                if (success)
                {
                    var data = GetFastreplyList(null);
                    var group = GetFastreplyGroupList(null);

                    json["data"] = data == null ? null : data.ToJson();
                    json["group"] = group == null ? null : group.ToJson();

                }
                // Control.Invoke runs the script call on the form's UI thread and blocks the
                // caller until it finishes.
                Invoke(new Action(() =>
                {
                    var payload = JsonConvert.SerializeObject(json, Formatting.None);
                    // The encoded payload goes to the page console for tracing, and the raw JSON
                    // is then passed to updateFastreply as an object literal.
                    webBrowser.ExecuteScriptAsync($"console.info('jsInvoker:updateFastreply:{HttpUtility.JavaScriptStringEncode(payload)}');miconn.callfun('updateFastreply',{payload});");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.AppGlobal_FastReplySynchCompleted OnError:" + ex.ToString());
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppGlobal_DictsSynchCompleted(bool success)
        {
            try
            {
                var json = new JObject();
                json["success"] = success;

                if (success)
                {
                    // Each of dictionary kinds 2, 3, 4, 7 and 8 is fetched ordered by sequence.
                    // Kind 8 goes under the key dctTels, and the others use their kind number in
                    // the key.
                    var dct2s = GetDictListOrderBySeq(n => n.kind == 2);
                    var dct3s = GetDictListOrderBySeq(n => n.kind == 3);
                    var dct4s = GetDictListOrderBySeq(n => n.kind == 4);
                    var dct7s = GetDictListOrderBySeq(n => n.kind == 7);
                    var dctTels = GetDictListOrderBySeq(n => n.kind == 8);
                    json["dct2s"] = dct2s == null ? null : dct2s.ToJson();
                    json["dct3s"] = dct3s == null ? null : dct3s.ToJson();
                    json["dct4s"] = dct4s == null ? null : dct4s.ToJson();
                    json["dct7s"] = dct7s == null ? null : dct7s.ToJson();
                    json["dctTels"] = dctTels == null ? null : dctTels.ToJson();
                }

                // As with fast replies, the payload is built here and sent on the UI thread, and a
                // failed sync sends only the success flag.
                Invoke(new Action(() =>
                {
                    var payload = JsonConvert.SerializeObject(json, Formatting.None);
                    webBrowser.ExecuteScriptAsync($"console.info('jsInvoker:updateDict:{HttpUtility.JavaScriptStringEncode(payload)}');miconn.callfun('updateDict',{payload});");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("FMain.AppGlobal_DictsSynchCompleted OnError:" + ex.ToString());
            }


        }
    }
}
