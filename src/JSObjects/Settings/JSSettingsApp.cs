/*
 * Connects the settings page to local application settings and one server call. The
 * download-folder methods read AppConfig's DownloadingFolder and then return it to a JavaScript
 * callback, hand it to OpenFolder, or open it in the shell; when it is empty they show a localized
 * message. GetMonitoringItems fetches the app-tips settings from the server. It pushes the
 * message-content flag into AppConfig and the settings form's checkbox through
 * ShowMsgContentToggleSet, then returns the settings object to the page. Updates to the form go
 * through parentForm.Invoke.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using FSetting = LandaTix.Forms.FSettings;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettingsApp
    {
        [BindingExcludeAttribute]
        public async void GetDownloadingFolder(string callback)
        {
            bool success = false;
            string downloadingFolder = "";

            try
            {
                // The config read runs on a thread-pool task, and the rest of the method continues
                // once it completes.
                downloadingFolder = await Task.Run(() =>
                {
                    return AppConfig.GetInstance().DownloadingFolder;
                });

                // A missing or empty folder shows the not-set message and returns, so the callback
                // is not called in that case.
                if (String.IsNullOrEmpty(downloadingFolder))
                {

                    this.parentForm.Invoke(new Action(() =>
                    {
                        this.parentForm.ExecuteJavascript($"I18N.layer.msg(I18N.lang.setting_app_noset_filefolder)");
                    }));
                    return;
                }

                success = true;

                // Serializing the path turns it into a quoted, escaped JavaScript string literal,
                // e.g. C:\Data becomes "C:\\Data".
                this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(downloadingFolder, Formatting.None), ")"));
            }
            catch (Exception ext)
            {
            }

        }

        /// <summary>
        /// 设置下载文件夹路径
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="callback"></param>
        [BindingExcludeAttribute]
        public void SetDownloadingFolder(string folderPath, string callback)
        {
            // The given path and the callback are passed on unchanged, and OpenFolder decides what
            // happens next.
            this.OpenFolder(folderPath, callback);
        }

        /// <summary>
        /// 设置文件下载夹
        /// </summary>
        /// <param name="callback"></param>
        [BindingExcludeAttribute]
        public void SetFileDownloadingFolder(string callback)
        {
            // This starts from the folder currently stored in AppConfig instead of a path supplied
            // by the page.
            this.OpenFolder(AppConfig.GetInstance().DownloadingFolder, callback);
        }

        /// <summary>
        /// 开启文件下载文件夹
        /// </summary>
        /// <param name="callback"></param>
        [BindingExcludeAttribute]
        public async void OpenFileDownloadingFolder(string callback)
        {
            bool success = false;
            JObject jData = null;

            try
            {
                success = true;
                string dir = AppConfig.GetInstance().DownloadingFolder;

                if (string.IsNullOrEmpty(dir) == false)
                {
                    // Process.Start with a directory path asks the Windows shell to open it; this
                    // method never uses the callback.
                    System.Diagnostics.Process.Start(dir);
                }
                else
                {
                    // When the setting is empty, an error message is shown instead of opening
                    // anything.
                    this.parentForm.Invoke(new Action(() =>
                    {
                        this.parentForm.ExecuteJavascript($"I18N.layer.msg(I18N.lang.message_app_file_openfolder_error);");
                    }));
                }

            }
            catch (Exception ext)
            {
                LogHelper.Log("JSSettingsApp.OpenFileDownloadingFolder：" + ext.ToString());
            }
        }



        [BindingExcludeAttribute]
        public async void GetMonitoringItems(string callback)
        {
            bool success = false;
            JObject jData = null;

            try
            {
                jData = await Task.Run(() =>
                {
                    // This posts with no body, and the request runs inside Task.Run because it
                    // returns its result directly.
                    var result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}/setting/apptips/all", null);

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        dynamic Jres;
                        Jres = JsonConvert.DeserializeObject(result.Html);
                        dynamic temp;

                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(Jres["code"]);


                        // Only a success code yields data; any other code falls through to return
                        // null, and the page callback is skipped.
                        if (code == EnumErrorCode.success)
                        {
                            temp = Jres[StringTable.Get(11286)];


                            var showMsgContentkey = FSetting.UserMenu.showMsgContentkey;
                            var _temp = ((dynamic)temp)[showMsgContentkey];

                            // A missing flag is treated like 1, which means message content is
                            // shown; any other number hides it, e.g. 0 leads to
                            // ShowMsgContentToggleSet(false).
                            if (_temp == null || Convert.ToInt32(_temp) == 1)
                            {
                                // Invoke runs the toggle on the UI thread and waits for it, so
                                // AppConfig is updated before the data is handed back.
                                this.parentForm.Invoke(new Action(() => ShowMsgContentToggleSet(true)));
                            }
                            else
                            {
                                this.parentForm.Invoke(new Action(() => ShowMsgContentToggleSet(false)));
                            }
                            // If the data node is not a JSON object, the as-cast gives null and
                            // the callback below is not run.
                            return temp as JObject;
                        }
                    }

                    return null;
                });



                if (jData != null)
                {
                    success = true;
                    this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData, Formatting.None), ")"));
                }
            }
            catch (Exception ext) { }

        }

        /// <summary>
        /// 设置显示消息内容开关
        /// </summary>
        /// <param name="toggle"></param>
        private void ShowMsgContentToggleSet(bool toggle)
        {
            // The flag and the checkbox are inverted: showing content sets IfHideMsgContent to
            // false and unchecks checkBoxShowMsgContent, so after this call the box's Checked
            // state matches IfHideMsgContent.
            if (toggle)
            {
                AppConfig.GetInstance().IfHideMsgContent = false;
                // Only an FSettings form has this checkbox; for any other parent form only the
                // config value changes.
                if (parentForm is FSetting)
                {
                    ((FSetting)parentForm).checkBoxShowMsgContent.Checked = false;
                }
            }
            else
            {
                AppConfig.GetInstance().IfHideMsgContent = true;
                if (parentForm is FSetting)
                {
                    ((FSetting)parentForm).checkBoxShowMsgContent.Checked = true;
                }
            }
        }
    }
}
