/*
 * These methods receive strings, mostly JSON, from the page hosted in CefSharp. They turn the JSON
 * into string dictionaries, save them with Config.UpdateLocalSetting, and report the result back
 * to the main form or to a script callback. Control, file, viewer and clipboard work runs on the
 * parent form's thread through Invoke. The notification methods use the frm_notify window's thread
 * instead. Most methods catch every exception and show it with Tool.ShowMsg; getAboutInfo and the
 * five notification methods have no catch, so their exceptions go to the caller.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JNotify;
using LandaTix.Forms;
using LandaTix.Code.Models;
using LandaTix.Code.Common;
using LandaTix.Res;
using System.Collections.Generic;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主界面事件处理
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 保存个人设置
        /// </summary>
        /// <param name="json"></param>
        public void savePersonalSettings(string json)
        {
            // Failures are shown as a system error message and are not passed to the caller. These
            // include malformed JSON and a value that ToObject cannot turn into a string.
            try
            {
                // For the JSON literal null, DeserializeObject returns null. In that case nothing
                // is saved and the form is never told.
                JObject o = JsonConvert.DeserializeObject<JObject>(json);
                if (o != null)
                {
                    // Each top-level property becomes one entry, so {"a":"1","b":"2"} gives two
                    // key/value pairs.
                    Dictionary<string, string> dicupdate = o.ToObject<Dictionary<string, string>>();
                    // The settings are saved under the current Config.AccountID. saveProxySetting
                    // passes 0 instead.
                    bool success = Config.UpdateLocalSetting(dicupdate, Config.AccountID);
                    // Invoke runs the delegate on the form's UI thread and blocks until it
                    // returns. This keeps the form's controls on their own thread.
                    parentForm.Invoke(new Action(() =>
                    {
                        // The form gets the requested changes even when the save failed, together
                        // with the flag that says so.
                        parentForm.ApplyPersonalSettings(dicupdate, success);
                    }));
                }
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }

        /// <summary>
        /// 更新个人设置
        /// </summary>
        /// <param name="json"></param>
        public void updatePersonalSettings(string json)
        {
            try
            {
                JObject o = JsonConvert.DeserializeObject<JObject>(json);
                if (o == null)
                {
                    return;
                }
                Dictionary<string, string> dic = o.ToObject<Dictionary<string, string>>();
                bool success = Config.UpdateLocalSetting(dic, Config.AccountID);
                // data stays null when the save fails. Serializing null gives the four-character
                // string "null", so the form always receives some string.
                JObject data = null;
                if (success)
                {
                    data = new JObject();
                    // On success the result is {"dest": ...}, holding all of Config.LocalSettings
                    // as read after the update, not only the keys just sent.
                    data["dest"] = JToken.FromObject(Config.LocalSettings);
                }
                parentForm.Invoke(new Action(() =>
                {
                    string res = JsonConvert.SerializeObject(data);
                    parentForm.OnPersonalSettingsUpdated(success, res);
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }

        /// <summary>
        /// This works like updatePersonalSettings, but the result goes to the script callback the
        /// page passed in rather than to the form.
        /// </summary>
        public void updatePersonalSettingsWithCallback(IJavascriptCallback javascriptCallback, string json)
        {
            try
            {
                JObject o = JsonConvert.DeserializeObject<JObject>(json);
                if (o == null)
                {
                    // On a null parse this early return means the callback is never executed.
                    return;
                }
                Dictionary<string, string> dic = o.ToObject<Dictionary<string, string>>();
                bool success = Config.UpdateLocalSetting(dic, Config.AccountID);
                JObject data = null;
                if (success)
                {
                    data = new JObject();
                    data["dest"] = JToken.FromObject(Config.LocalSettings);
                }
                parentForm.Invoke(new Action(() =>
                {
                    string res = JsonConvert.SerializeObject(data);
                    // ExecuteAsync is not awaited. The Invoke returns without waiting for the
                    // script to run.
                    javascriptCallback.ExecuteAsync(success, res);
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }

        /// <summary>
        /// 保存代理设置
        /// </summary>
        /// <param name="json"></param>
        public void saveProxySetting(string json)
        {
            try
            {
                // This declaration is outside the null check, but success is only read inside the
                // branch.
                bool success = false;
                JObject o = JsonConvert.DeserializeObject<JObject>(json);
                if (o != null)
                {
                    Dictionary<string, string> d = o.ToObject<Dictionary<string, string>>();
                    // Proxy settings are saved with 0 as the account ID rather than
                    // Config.AccountID.
                    success = Config.UpdateLocalSetting(d, 0);
                    if (success)
                    {
                        // SetProxy runs only after a successful save. On failure it is skipped,
                        // and the form is still told the result.
                        Config.SetProxy();
                    }
                    parentForm.Invoke(new Action(() =>
                    {
                        parentForm.OnProxySettingSaved(success);
                    }));
                }
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 播放提示音调
        /// </summary>
        /// <param name="file">测试</param>
        public void playSound(string file)
        {
            try
            {
                parentForm.Invoke(new Action(() =>
                {
                    // The file argument is passed through unchanged. Invoke makes the sound start
                    // from the UI thread.
                    MiHelper.PlaySound(file);
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        public void changeSoundFile(string name)
        {
            try
            {
                parentForm.Invoke(new Action(() =>
                {
                    // When StaticResource.changeSoundFile returns null, Config.ReceiveMsgSound
                    // keeps its previous sound.
                    byte[] buf = Code.JSObjects.StaticResource.changeSoundFile(name);
                    if (buf != null)
                    {
                        Config.ReceiveMsgSound = buf;
                    }
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 更改截屏快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        public void changeScreenShortCut(string shortcut)
        {
            try
            {
                // A single-entry dictionary, so only the HotKeyScreenShot setting is written.
                Dictionary<string, string> o = new Dictionary<string, string>();
                int c = 0, v = 0;
                if (!string.IsNullOrEmpty(shortcut))
                {
                    // A valid shortcut is stored as its two parsed numbers joined by "|", so 2
                    // and 65 become "2|65", under the name HotKeyScreenShot_Reg reads. An empty or
                    // unparsed value is stored exactly as given.
                    bool rt = Check_ShortCut(shortcut, ref c, ref v);
                    if (rt)
                    {
                        shortcut = c + "|" + v;
                    }
                }
                o["HotKeyScreenShot"] = shortcut;
                bool success = Config.UpdateLocalSetting(o, Config.AccountID);

                // The form is told the save result, whether or not the shortcut parsed.
                this.parentForm.Invoke(new Action(
                    () =>
                    {
                        parentForm.RefreshScreenShotHotKey(success);
                    }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }


        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <returns></returns>
        public string getAboutInfo()
        {
            // The result is returned straight to the caller as a JSON string of the form
            // {"v":...,"name":...}, with no UI thread involved.
            return JsonConvert.SerializeObject(new
            {
                v = Config.AppVersion,
                name = LandaTix.Res.Editon.AppTitle
            });
        }


        /// <summary>
        /// 加载通知数据
        /// </summary>
        /// <param name="json"></param>
        public void loadNotifyData(string json)
        {
            // These are two separate blocking Invokes, so ParseData finishes before Show runs.
            frm_notify.GetInstance().Invoke(new Action(() => { frm_notify.GetInstance().ParseData(json); }));
            frm_notify.GetInstance().Invoke(new Action(() => { frm_notify.GetInstance().Show(); }));
        }
        /// <summary>
        /// 获取未读的通知
        /// </summary>
        public void getUnreadNotifyData()
        {
            // Like every notification method here, this marshals onto the frm_notify singleton's
            // thread, fetched again on each call.
            frm_notify.GetInstance().Invoke(new Action(() => { frm_notify.GetInstance().GetNotifyFromSqlite(); }));

        }
        /// <summary>
        /// 标记全部为已读
        /// </summary>
        public void notifyMarkAllRead()
        {
            frm_notify.GetInstance().Invoke(new Action(() =>
            {
                // The work runs inside the notify window's Invoke even though FNotifyManager is
                // called statically.
                FNotifyManager.SetAllNotifyRead();
            }));
        }
        /// <summary>
        /// 清空全部
        /// </summary>
        public void notifyClearAll()
        {
            frm_notify.GetInstance().Invoke(new Action(() =>
            {
                // All notification records are cleared through FNotifyManager. Nothing is parsed
                // or checked first.
                FNotifyManager.ClearAllRecord();
            }));
        }
        /// <summary>
        /// 标记单个已读
        /// </summary>
        /// <param name="json"></param>
        public void notifyMarkSingleRead(string json)
        {
            frm_notify.GetInstance().Invoke(new Action(() =>
            {
                // The JSON is passed through unparsed. Reading it is left to FNotifyManager.
                FNotifyManager.SetSngleNotifyRead(json);
            }));
        }

        /// <summary>
        /// 打开大图查看器
        /// </summary>
        /// <param name="json"></param>
        public void openViewer(string json)
        {
            try
            {
                ViewerData data = JsonConvert.DeserializeObject<ViewerData>(json);
                // Null data, a null items list or an empty list all return without showing
                // anything.
                if (data == null || data.items == null || data.items.Count == 0)
                {
                    return;
                }
                parentForm.Invoke(new Action(() =>
                {
                    // The one viewer window is shown again with the new items.
                    FViewer.Instance.ShowViewer(data);
                }));

            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 通过系统浏览器打开URL
        /// </summary>
        /// <param name="url"></param>
        public void openURL(string url)
        {
            try
            {
                // Null and empty input are ignored. Whitespace-only input is trimmed and then
                // fails TryCreate below.
                if (url == null || url.Length == 0)
                {
                    return;
                }
                Uri uri;
                // Only absolute http or https addresses pass. Relative paths fail TryCreate, and
                // schemes such as file or mailto fail the check.
                if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                // AbsoluteUri is the parsed, escaped form, for example with spaces as %20. That
                // form, not the raw input, is what reaches the browser.
                string target = uri.AbsoluteUri;
                parentForm.Invoke(new Action(() =>
                {
                    CheckData.OpenBrowser(target);
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 复制内容（文本和HTML，自动检测）
        /// </summary>
        /// <param name="content"></param>
        public void copyContent(string content)
        {
            try
            {
                if (content == null || content.Length == 0)
                {
                    return;
                }
                bool istxt = false;
                // Content counts as HTML only if it contains "</". So "a<b" is copied as text, and
                // "<b>x</b>" is copied as HTML.
                if (!content.Contains("</"))
                {
                    istxt = true;
                    // Only the text path goes through Tool.ToSbc. HTML is copied unchanged.
                    content = Tool.ToSbc(content);
                }

                parentForm.Invoke(new Action(() =>
                {
                    // The limit is strict: 119999 characters are copied, while 120000 shows the
                    // error. Length is checked after ToSbc has run.
                    bool istextok = content.Length < 120000;
                    if (istextok)
                    {
                        if (istxt)
                        {
                            Tool.SetTextToClipboard(content);
                        }
                        else
                        {
                            CopyHtmlToClipBoard(content);
                        }
                    }
                    else
                    {
                        // The number placed into the {0} of SysCopyLVal repeats the limit by hand,
                        // so it must change together with the check above.
                        Tool.ShowMsg(BaseRes.SysError, BaseRes.SysCopyLVal.Replace("{0}", "120000"));
                    }
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 仅复制文本
        /// </summary>
        /// <param name="content"></param>
        public void copyToClipBoard(string content)
        {
            try
            {
                if (content == null || content.Length == 0)
                {
                    return;
                }
                // Unlike copyContent, there is no HTML detection or ToSbc here. The raw string is
                // copied as plain text.
                parentForm.Invoke(new Action(() =>
                {
                    bool istextok = content.Length < 120000;
                    if (istextok)
                    {
                        Tool.SetTextToClipboard(content);
                    }
                    else
                    {
                        Tool.ShowMsg(BaseRes.SysError, BaseRes.SysCopyLVal.Replace("{0}", "120000"));
                    }
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 复制html
        /// </summary>
        /// <param name="html"></param>
        public void copyHtml(string html)
        {
            try
            {
                if (html == null || html.Length == 0)
                {
                    return;
                }
                parentForm.Invoke(new Action(() =>
                {
                    // The HTML limit is 50000 characters, lower than the 120000 used for text. A
                    // 60000-character HTML string copies through copyContent but is refused here.
                    bool istextok = html.Length < 50000;
                    if (istextok)
                    {
                        CopyHtmlToClipBoard(html);
                    }
                    else
                    {
                        Tool.ShowMsg(BaseRes.SysError, BaseRes.SysCopyLVal.Replace("{0}", "50000"));
                    }
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
        /// <summary>
        /// 复制网络图片
        /// </summary>
        /// <param name="url"></param>
        public void copyImage_1(string url)
        {
            try
            {
                // The url is handed to SetImageClipboard_1 without the null or scheme checks that
                // openURL applies.
                parentForm.Invoke(new Action(() =>
                {
                    Tool.SetImageClipboard_1(url);
                }));
            }
            catch (Exception e)
            {
                Tool.ShowMsg(BaseRes.SysError, e.ToString());
            }
        }
    }
}
