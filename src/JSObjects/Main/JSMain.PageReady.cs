/*
 * Methods on the JSMain bridge that the embedded CefSharp page calls back into, reporting page
 * readiness, saved settings and upload results. Ready runs off the UI thread: it reads local
 * settings through Config, serializes them to JSON and passes that string to a callback supplied
 * by the page. The other methods marshal onto parentForm's UI thread with Invoke. There they
 * either persist settings or run page functions through parentForm.ExecuteJavascript. Success
 * shows a showMessage or showError notice built from Public resource strings, or forwards upload
 * data to the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix;
using System.Runtime.CompilerServices;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 页面已准备就绪，可以执行js代码了
        /// </summary>
        public void Ready(IJavascriptCallback javascriptCallback)
        {
            // Task.Run lets Ready return to the page at once while the settings are read and the
            // callback runs in the background.
            Task.Run(async () =>
            {
                try
                {
                    // The await sits inside the using block, so the callback is disposed only
                    // after ExecuteAsync has finished or thrown.
                    using (javascriptCallback)
                    {
                        // If the page context is gone, CanExecute is false and nothing is sent,
                        // with no error logged.
                        if (javascriptCallback.CanExecute)
                        {
                            // The anonymous object's property names become the JSON keys the page
                            // reads. Integer values come from GetLocalSettingValue<int>, and the
                            // sound file entries come from GetSoundFile for each EnumRemindKind.
                            // The newchathotkeystring value is the stored newchathotkey passed
                            // through CheckData.HotKeyString, while the other hotkey strings are
                            // sent as stored.
                            dynamic setting = new
                            {
                                fontsize = Config.GetLocalSettingValue<int>("fontsize"),
                                sendkey = Config.GetLocalSettingValue<int>("sendkey"),
                                soundsource = Config.GetLocalSettingValue<string>("soundsource"),
                                enablenewchat = Config.GetLocalSettingValue<int>("enablenewchat"),
                                enablenewvisitor = Config.GetLocalSettingValue<int>("enablenewvisitor"),
                                enablemyvisitor = Config.GetLocalSettingValue<int>("enablemyvisitor"),
                                newchathotkeystring = CheckData.HotKeyString(Config.GetLocalSettingValue<string>("newchathotkey")),
                                newchathotkeyModValue = Config.GetLocalSettingValue<int>("newchathotkeyModValue"),
                                newchathotkeyKeyValue = Config.GetLocalSettingValue<int>("newchathotkeyKeyValue"),
                                enablenewmsg = Config.GetLocalSettingValue<int>("enablenewmsg"),
                                newchathotkeyaction = Config.GetLocalSettingValue<string>("newchathotkeyaction"),
                                newmsghotkeyModValue = Config.GetLocalSettingValue<int>("newmsghotkeyModValue"),
                                newmsghotkey = Config.GetLocalSettingValue<string>("newmsghotkey"),
                                newmsghotkeyKeyValue = Config.GetLocalSettingValue<int>("newmsghotkeyKeyValue"),
                                newmsghotkeyaction = Config.GetLocalSettingValue<string>("newmsghotkeyaction"),
                                newchatsound = Config.GetLocalSettingValue<int>("newchatsound"),
                                newchatflash = Config.GetLocalSettingValue<int>("newchatflash"),
                                newchatpopup = Config.GetLocalSettingValue<int>("newchatpopup"),
                                soundfile_newchat = Config.GetSoundFile(EnumRemindKind.NewChat),
                                newchatsoundtimes = Config.GetLocalSettingValue<int>("newchatsoundtimes"),
                                newmsgsound = Config.GetLocalSettingValue<int>("newmsgsound"),
                                newmsgflash = Config.GetLocalSettingValue<int>("newmsgflash"),
                                newmsgpopup = Config.GetLocalSettingValue<int>("newmsgpopup"),
                                soundfile_newmsg = Config.GetSoundFile(EnumRemindKind.NewMsg),
                                newmsgsoundtimes = Config.GetLocalSettingValue<int>("newmsgsoundtimes"),
                                enablenewwait = Config.GetLocalSettingValue<int>("enablenewwait"),
                                newwaitsound = Config.GetLocalSettingValue<int>("newwaitsound"),
                                newwaitflash = Config.GetLocalSettingValue<int>("newwaitflash"),
                                newwaitpopup = Config.GetLocalSettingValue<int>("newwaitpopup"),
                                soundfile_newwait = Config.GetSoundFile(EnumRemindKind.NewWait),
                                newwaitsoundtimes = Config.GetLocalSettingValue<int>("newwaitsoundtimes"),
                                newvisitorsound = Config.GetLocalSettingValue<int>("newvisitorsound"),
                                newvisitorflash = Config.GetLocalSettingValue<int>("newvisitorflash"),
                                newvisitorpopup = Config.GetLocalSettingValue<int>("newvisitorpopup"),
                                soundfile_newvisitor = Config.GetSoundFile(EnumRemindKind.NewVisitor),
                                newvisitorsoundtimes = Config.GetLocalSettingValue<int>("newvisitorsoundtimes"),
                                settinghotkeyModValue = Config.GetLocalSettingValue<int>("settinghotkeyModValue"),
                                newwaithotkey = Config.GetLocalSettingValue<string>("newwaithotkey"),
                                newwaithotkeyaction = Config.GetLocalSettingValue<string>("newwaithotkeyaction"),
                                newvisitorhotkey = Config.GetLocalSettingValue<string>("newvisitorhotkey"),
                                newvisitorhotkeyaction = Config.GetLocalSettingValue<string>("newvisitorhotkeyaction"),
                                settinghotkeyaction = Config.GetLocalSettingValue<string>("settinghotkeyaction")
                            };
                            // The settings go to the page as one JSON string argument, so the page
                            // must parse it itself.
                            var response = await javascriptCallback.ExecuteAsync(JsonConvert.SerializeObject(setting));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions inside the background task are logged with a JSMainReady prefix
                    // and not rethrown, so the page gets no reply when one occurs.
                    LogHelper.Log("JSMainReady:" + ex.ToString());
                }
            });
         }
        /// <summary>
        /// Called after the page saves settings. On success, dicupdate must be non-null, because
        /// ContainsKey is called on it.
        /// </summary>
        public void FrameLoaded(bool success, Dictionary<string, string> dicupdate)
        {
            // Invoke runs the body on the form's UI thread and blocks the calling thread until it
            // completes.
            parentForm.Invoke(new Action(() =>
            {
                if (success)
                {
                    if (dicupdate.ContainsKey("soundsource"))
                    {
                        // The value sent under the soundsource key is written to the Language
                        // application setting.
                        Properties.Settings.Default.Language = dicupdate["soundsource"];
                    }
                    // Save runs on every successful call, even when dicupdate has no soundsource
                    // entry.
                    Properties.Settings.Default.Save();
                    parentForm.ExecuteJavascript($"showMessage('{Public.String34}');");
                }
                else
                {
                    // On failure nothing is saved, and the page shows an error built from
                    // Public.String33.
                    parentForm.ExecuteJavascript($"showError('{Public.String33}');");

                }
            }));
        }
        /// <summary>
        /// 微盘上传图片成功
        /// </summary>
        public  void WPUploadFileSuccess(bool success )
        {
            // Same success and error notices as FrameLoaded, but nothing is persisted.
            parentForm.Invoke(new Action(() =>
            {
                if (success)
                {
                    parentForm.ExecuteJavascript($"showMessage('{Public.String34}');");
                }
                else
                {
                    parentForm.ExecuteJavascript($"showError('{Public.String33}');");
      
                }
            }));
           
        }
        /// <summary>
        /// 呼叫中心上传图片成功
        /// </summary>
        public void UploadFileSuccess(bool success,JObject data)
        {
            parentForm.Invoke(new Action(() =>
            {
                if (success)
                {
               
                    // The JObject is serialized inline, so the page's UploadFileSuccess function
                    // receives it as an object literal rather than a string.
                    parentForm.ExecuteJavascript($"UploadFileSuccess({JsonConvert.SerializeObject(data)});");
                }
                else
                {
                    parentForm.ExecuteJavascript($"showError('{Public.String33}');");

                }
            }));

        }
        /// <summary>
        /// Like UploadFileSuccess, but it also notifies a page-supplied callback once the upload
        /// data has been handed to the page.
        /// </summary>
        public void CallCenterUploadFileSuccess(IJavascriptCallback javascriptCallback, bool success, JObject data)
        {
            parentForm.Invoke(new Action(() =>
            {
                if (success)
                {
                    parentForm.ExecuteJavascript($"UploadFileSuccess({JsonConvert.SerializeObject(data)});");
                    // A null callback is allowed and simply skips the notification.
                    if (javascriptCallback != null && javascriptCallback.CanExecute)
                    {
                        // ExecuteAsync is called with no arguments and is not awaited, so the
                        // Invoke body returns without waiting for the page callback to run.
                        javascriptCallback.ExecuteAsync();
                    }
                }
                else
                {
                    parentForm.ExecuteJavascript($"showError('{Public.String33}');");
                }
            }));
        }
    }
}
