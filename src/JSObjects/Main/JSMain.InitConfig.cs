/*
 * Fetches startup data from the server for the main window's embedded page, and handles page
 * requests to log out, exit, minimise, change the avatar and open the recent list or system
 * settings. The loaders make a blocking authenticated HTTP post and turn the reply into an error
 * code plus JSON. They then marshal the outcome onto the form's UI thread with
 * parentForm.BeginInvoke, where ShowInitConfig, ShowRecentItems or a script call updates the page.
 * LoadInitConfig first fills the SettingCacheManager caches from the reply and then reads them
 * back, together with Config values, into the object handed to the page.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Controls;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主窗口页面交互类。提供JS调用的接口。
    /// </summary>
    public partial class JSMain
    {
        #region 界面初始化相关方法

        /// <summary>
        /// 初始化加载配置
        /// </summary>
        private void LoadInitConfig()
        {
            // Any exception, including a NullReferenceException when a key such as Operators is
            // absent (a JObject indexer returns null and ToString is then called on it), skips
            // ShowInitConfig and ends in the catch block's error notice instead.
            try
            {
                // These keep their null or zero defaults whenever the request fails, and they are
                // still passed to ShowInitConfig in that case.
                List<string> chatset = null;
                List<string> recentchatset = null;
                long maxcseqid = 0L;
                long maxjseqid = 0L;
                long maxnseqid = 0L;

                //构造URL
                string urlWithParam = Config.ServerURL + Config.APIURL_InitConfig;

                #region 返回数据
                //请求返回结果
                HttpResult res = HttpModule.HttpPost_WithAuth(urlWithParam, null);
                JObject jData = null;
                // Starts as error, so a non-OK status or a body that is not a JSON object reports
                // failure without further checks.
                Code.Enums.EnumErrorCode enumCode = EnumErrorCode.error;
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // DeserializeObject returns a general JToken, so an array or scalar body
                    // becomes null through the as cast.
                    jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                    if (jData != null)
                    {
                        enumCode = (EnumErrorCode)Convert.ToInt32(jData["errorCode"]);
                        if (enumCode == LandaTix.Code.Enums.EnumErrorCode.success)
                        {
                            //添加本地已有联系人缓存
                            List<OperatorItem> list = JsonConvert.DeserializeObject<List<OperatorItem>>(jData["data"]["Operators"].ToString());
                            // The caches must be filled here, before the data object is built
                            // below, because Operators, OperatorGroups, Functions and Role are
                            // read back from these same caches.
                            SettingCacheManager.AddOperators(list);

                            //添加组织结构缓存
                            List<OperatorGroupItem> list2 = JsonConvert.DeserializeObject<List<OperatorGroupItem>>(jData["data"]["OperatorGroups"].ToString());
                            SettingCacheManager.AddGroups(list2);

                            //添加角色缓存
                            List<RoleItem> list3 = JsonConvert.DeserializeObject<List<RoleItem>>(jData["data"]["Roles"].ToString());
                            SettingCacheManager.AddRoleIs(list3);

                            //添加功能缓存
                            List<FunctionItem> list4 = JsonConvert.DeserializeObject<List<FunctionItem>>(jData["data"]["Functions"].ToString());
                            SettingCacheManager.AddFunctions(list4);

                            // The chat sets and the three maximum sequence ids travel to
                            // ShowInitConfig as separate arguments, not inside the data object.
                            chatset = JsonConvert.DeserializeObject<List<string>>(jData["data"]["chatset"].ToString());
                            recentchatset = JsonConvert.DeserializeObject<List<string>>(jData["data"]["recentchatset"].ToString());
                            maxcseqid = Convert.ToInt64(jData["data"]["maxcseqid"]);
                            maxjseqid = Convert.ToInt64(jData["data"]["maxjseqid"]);
                            maxnseqid = Convert.ToInt64(jData["data"]["maxnseqid"]);
                        }
                    }
                }
                #endregion

                #region 构造界面数据对象
                JObject data = null;
                // On failure data stays null, so ShowInitConfig gets an error code and a null
                // object.
                if (enumCode == EnumErrorCode.success)
                {
                    //设置数据
                    data = new JObject();
                    data.Add(new JProperty("Version", Utilities.GetVersion()));
                    data.Add(new JProperty("ClientType", Utilities.GetClientType()));
                    data.Add(new JProperty("Language", MCLanguage.GetCurrentLanguage()));
                    data.Add(new JProperty("AccountID", Config.AccountID));
                    data.Add(new JProperty("OperatorID", Config.OperatorID));
                    data.Add(new JProperty("GroupID", Config.GroupID));
                    // JToken.FromObject embeds OperatorInfo and LocalSettings as nested JSON
                    // objects.
                    data.Add(new JProperty("OperatorInfo", JToken.FromObject(Config.OperatorInfo)));
                    data.Add(new JProperty("LocalSettings", JToken.FromObject(Config.LocalSettings)));
                    data.Add(new JProperty("FaceURL", Config.FaceURL));
                    data.Add(new JProperty("ServerURL", Config.ServerURL));
                    data.Add(new JProperty("Domain", CheckData.GetDomain(Config.ServerURL, false)));
                    RoleItem curRole = SettingCacheManager.GetRoleItem(Config.RoleID);
                    // Unlike the nested objects, Role is added as a JSON string, which the page
                    // must parse itself; a missing role gives the string "null".
                    data.Add(new JProperty("Role", JsonConvert.SerializeObject(curRole)));
                    // GetRolePermission and AccountPermissionItemToStrList convert the Config
                    // permission values into their page form.
                    data.Add(new JProperty("RolePermission", GetRolePermission(Config.RolePermission)));
                    data.Add(new JProperty("Functions", JToken.FromObject(SettingCacheManager.GetFunctionList(null))));
                    data.Add(new JProperty("AccountPermission", AccountPermissionItemToStrList(Config.AccountPermission)));
                    data.Add(new JProperty("Operators", JToken.FromObject(SettingCacheManager.GetOperatorList(null))));
                    data.Add(new JProperty("OperatorGroups", JToken.FromObject(SettingCacheManager.GetGroupList(null))));
                    data.Add(new JProperty("Theme", Config.GetLocalSettingValue<string>("Theme")));
                    data.Add(new JProperty("RobotID", Config.RobotID));
                    data.Add(new JProperty("RobotName", Config.RobotName));
                    data.Add(new JProperty("RobotAvatar", Config.RobotAvatar));
                    data.Add(new JProperty("RobotSignature", Config.RobotSignature));
                    data.Add(new JProperty("CustomerFields", Config.CustomerFields));
                    data.Add(new JProperty("CustomerFollowState", Config.CustomerFollowState));
                    data.Add(new JProperty("DataAccessSecretEnable", Config.DataAccessSecretEnable));
                    data.Add(new JProperty("DataAccessSecret", Config.DataAccessSecret));
                    data.Add(new JProperty("DataAccessPages", Config.DataAccessPages));
                    data.Add(new JProperty("LoginStatus", Config.LoginStatus));
                    data.Add(new JProperty("SID", Config.SID));
                }
                #endregion

                //更新界面
                this.parentForm.BeginInvoke(new Action(() =>
                {
                    this.ShowInitConfig(enumCode, data, chatset, recentchatset, maxcseqid, maxjseqid, maxnseqid);
                }));
            }
            catch (Exception exp)
            {
                Utilities.WriteLine("JSMain.Ittc Error:" + exp.ToString());
                // The error notice is also queued onto the UI thread, because script evaluation
                // goes through the form.
                this.parentForm.BeginInvoke(new Action(this.NotifyInitError));
            }
        }

        /// <summary>
        /// 提示初始化失败
        /// </summary>
        private void NotifyInitError()
        {
            string title = MCLanguage.GetTranslation("ErrorInitialize");
            string msg = MCLanguage.GetTranslation("SystemExceptionPleaseRetryLater");
            // The title and message are serialised as a one-line JSON object literal, so quotes in
            // the translated text are escaped for the script.
            this.parentForm.EvalScriptAsync("jsNotify(" + JsonConvert.SerializeObject(new { title = title, msg = msg }, Formatting.None) + ")");
        }
        #endregion

        /// <summary>
        /// 注销登录
        /// </summary>
        private void DoLogout()
        {
            // Logout and exit share the form's Logout routine and differ only in this flag.
            this.parentForm.Logout(true);
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        private void DoExitApp()
        {
            this.parentForm.Logout(false);
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        private void DoMinimize()
        {
            this.parentForm.MinForm();
        }

        /// <summary>
        /// 切换自己头像
        /// </summary>
        private void SelectAndUploadAvatar()
        {
            OpenFileDialog ofDialog = new OpenFileDialog();
            ofDialog.Filter = Utilities.GetImageFilter();
            // Cancelling the dialog returns silently, with no notice to the page.
            if (ofDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string fileName = ofDialog.FileName;
            System.Drawing.Size pSize = Utilities.GetImageSize(fileName);
            // Dimensions are checked before the file size, each side separately: 800 by 800
            // passes, while 801 by 600 is rejected.
            if (pSize.Width > 800 || pSize.Height > 800)
            {
                string title = MCLanguage.GetTranslation("UploadFailed");
                string reason = MCLanguage.GetTranslation("PictureDimensionExceedLimit");
                this.parentForm.EvalScriptAsync("jsNotify(" + JsonConvert.SerializeObject(new { title = title, msg = reason }, Formatting.None) + ")");
                return;
            }

            FileInfo fInfo = new FileInfo(fileName);

            // The file length in bytes is compared with Config.Avatar_Pic_Size_Max, and
            // ToSizeString formats that same limit for the message.
            if (fInfo.Length > Config.Avatar_Pic_Size_Max)
            {
                string reason = MCLanguage.GetTranslation("PictureSizeExceedLimit", new { limit = Config.Avatar_Pic_Size_Max.ToSizeString() });
                string title = MCLanguage.GetTranslation("UploadFailed");
                this.parentForm.EvalScriptAsync("jsNotify(" + JsonConvert.SerializeObject(new { title = title, msg = reason }, Formatting.None) + ")");
                return;
            }

            // The upload runs through the delegate's asynchronous BeginInvoke, so this method
            // returns once the checks pass without waiting for the upload.
            new Action(() =>
            {
                this.parentForm.UploadAvatar(fileName);
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// 获取最近列表
        /// </summary>
        private void LoadRecentItems()
        {
            try
            {
                //构造URL
                string urlWithParam = Config.ServerURL + Config.APIURL_GetRecentList;

                //请求返回结果
                HttpResult res = HttpModule.HttpPost_WithAuth(urlWithParam, new { count = 10 });
                Code.Enums.EnumErrorCode enumCode = EnumErrorCode.error;
                JObject jData = null;
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                    if (jData != null)
                    {
                        enumCode = (EnumErrorCode)Convert.ToInt32(jData["errorCode"]);
                    }
                }

                //更新界面
                this.parentForm.BeginInvoke(new Action(() =>
                {
                    // ShowRecentItems receives the whole reply, not only its data part, and gets
                    // null when the request or parsing fails.
                    this.ShowRecentItems(enumCode, jData);
                }));
            }
            catch (Exception exp)
            {
                // Unlike LoadInitConfig, a failure here is only logged and the page gets no
                // notice.
                Utilities.WriteLine("JSMain.LoadRecentItems Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        private void LoadSystemSetting()
        {
            try
            {
                //构造URL
                string urlWithParam = Config.ServerURL + Config.APIURL_GetSystemSettingRaw + "?data=0";

                //请求返回结果
                HttpResult res = HttpModule.HttpPost_WithAuth(urlWithParam, null);
                JObject jData = null;
                Code.Enums.EnumErrorCode enumCode = EnumErrorCode.error;

                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                    if (jData != null)
                    {
                        enumCode = (EnumErrorCode)Convert.ToInt32(jData["errorCode"]);
                    }
                }

                // The settings panel is opened on the UI thread whenever the request completes
                // without throwing.
                this.parentForm.BeginInvoke(new Action(this.OpenCommonSetting));
            }
            catch (Exception exp)
            {
                Utilities.WriteLine("JSMain.Gstt Error:" + exp.ToString());
            }
        }

        /// <summary>
        /// 弹出系统设置窗口
        /// </summary>
        private void OpenCommonSetting()
        {
            // The argument is a JSON literal whose callfun name tells the page's jsCommonCall
            // which function to run.
            this.parentForm.EvalScriptAsync("jsCommonCall({\"callfun\":\"FunOpenCommonSetting\"})");
        }
    }
}
