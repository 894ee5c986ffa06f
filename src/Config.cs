/*
 * Holds the client's process-wide settings as static members: upload size limits, the signed-in
 * agent's session values, cache folder paths, service addresses, chat-room type weights, proxy
 * setup, reminder sounds and interface language names. Local settings are read through
 * GetLocalSettingValue, which prefers the in-memory LocalSettings dictionary and falls back to
 * same-named resource strings; SetProxy, GetSoundFile and the generic getter all go through it.
 * Cache paths are rebuilt on every read from the cache root plus AccountID and OperatorID, so they
 * should be read only after those ids are set, and most of the getters create their folder when it
 * is missing. Machine identifiers fall back to values saved in application settings so that they
 * stay stable across runs.
 */
using LandaTix.Code.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace LandaTix.Code
{
    public partial class Config
    {
        #region "系统参数"

        /// <summary>
        /// All limits are byte counts built from powers of 1024, e.g. 3145728 = 3 × 1024 × 1024, so
        /// this allows images up to 3 MB.
        /// </summary>
        public static long Pic_Size_Max = 3145728;                  //聊天消息-图片-大小限制
        public static long Send_Pic_Size_Max = 5242880;             //发送图片-大小限制
        public static long Send_File_Size_Max = 6291456;            //发送文件-大小限制
        /// <summary>
        /// 512000 = 500 × 1024, a 500 KB ceiling; the same value is used for avatars and sounds.
        /// </summary>
        public static long Style_Pic_Size_Max = 512000;             //样式图片-大小限制
        public static long Avatar_Pic_Size_Max = 512000;            //头像图片-大小限制
        public static long Pic_Normal_Size_Max = 1048576;           //普通图片-大小限制
        public static long Doc_Size_Max = 6291456;                  //聊天消息-文档-大小限制
        public static long Voice_Size_Max = 2097152;                //聊天消息-语音-大小限制
        public static long MP4_Size_Max = 3145728;                  //聊天消息-视频-大小限制
        public static long KF_Size_Max = 1048576;                   //聊天消息-快发消息-大小限制
        /// <summary>
        /// 614400 = 600 × 1024, i.e. 600 KB.
        /// </summary>
        public static long Poster_Size_Max = 614400;                //分享海报-大小限制
        public static long App_Size_Max = 2097152;                  //应用图片-大小限制
        public static long Sound_Size_Max = 512000;                 //声音文件-大小限制
        /// <summary>
        /// Starts as null, so anything playing it must handle the case where no sound bytes have
        /// been assigned.
        /// </summary>
        public static byte[] ReceiveMsgSound = null;                //收到消息的提示音

        public static int TranslateText_Length_Max = 1000;

        #endregion 系统参数

        #region "基本参数"

        /// <summary>
        /// AccountID and OperatorID are folded into every per-account cache path below; while they
        /// are still 0 those paths resolve to a folder named 0.
        /// </summary>
        public static int AccountID = 0;                                //企业ID
        public static long AccountPermission = 0;                       //企业权限
        public static Models.OperatorItem OperatorInfo = null;          //当前登录坐席信息
        public static int OperatorID = 0;                               //当前登录坐席ID
        public static long LoginTicks = 0;                              //登录-时间戳
        public static long MsgTicks = 0;                                //消息-时间戳
        public static int GroupID = 0;                                  //当前登录坐席-用户组ID
        public static int RoleID = 0;                                   //当前登录坐席-角色ID
        public static long RolePermission = 0;                          //当前登录坐席-角色权限
        public static string OperatorName = string.Empty;               //当前登录坐席-用户名称
        public static string Avatar = string.Empty;                     //当前登录坐席-头像
        public static string LoginPwd = string.Empty;                   //当前登录坐席-明文密码
        public static int LoginStatus = 0;                              //当前登录坐席-登录状态
        public static string UUID = string.Empty;                       //加密UUID
        public static string SID = string.Empty;                        //加密SID
        /// <summary>
        /// Plain alias of SID, so both names always return the same value.
        /// </summary>
        public static string USER_ACCESS_ID { get { return SID; } }     //当前登录坐席-访问凭证
        /// <summary>
        /// Login counts as complete exactly when SID is non-empty; setting SID is what flips this,
        /// and clearing it resets it.
        /// </summary>
        public static bool LoadOK { get { return !string.IsNullOrEmpty(SID); } }   //登录完成
        public static string HistoryPWD = string.Empty;                 //当前登录坐席-历史密码
        public static string ClientPWD = string.Empty;                  //当前登录坐席-移动端密码
        /// <summary>
        /// Fallback chain on every read: the MAC address, then the disk number, then the ClientID
        /// saved in settings, and only if that is empty too a new GUID in "D" form (36 characters
        /// with hyphens) is saved so later runs reuse it.
        /// </summary>
        public static string ClientID
        {
            get
            {
                string tempId = SystemInfo.GetMacAddress();
                if (string.Compare(tempId, string.Empty) == 0 || string.IsNullOrEmpty(tempId)) {
                    tempId = SystemInfo.GetDiskNumber();
                }
                if (string.Compare(tempId, string.Empty) == 0 || string.IsNullOrEmpty(tempId)) {
                    tempId = Properties.Settings.Default.ClientID;
                    if (string.IsNullOrEmpty(tempId)) {
                        Guid guid = Guid.NewGuid();
                        Properties.Settings.Default.ClientID = tempId = guid.ToString("D");
                        Properties.Settings.Default.Save();
                    }
                }
                return tempId;
            }
        }

        /// <summary>
        /// Same idea as ClientID without the disk-number step: a real MAC wins, otherwise the saved
        /// ClientMac, otherwise a generated value that is saved at once.
        /// </summary>
        public static string Mac
        {
            get
            {
                string tempMac = SystemInfo.GetMacAddress();
                if (string.Compare(tempMac, string.Empty) == 0 || string.IsNullOrEmpty(tempMac)) {
                    tempMac = Properties.Settings.Default.ClientMac;
                    if (string.IsNullOrEmpty(tempMac)) {
                        tempMac = FakeMac;
                        Properties.Settings.Default.ClientMac = tempMac;
                        Properties.Settings.Default.Save();
                    }
                }
                return tempMac;
            }
        }

        /// <summary>
        /// Builds the prefix plus 12 random hex digits, then uppercases the whole string, so the
        /// prefix also becomes upper case, e.g. "MACADDRESS-3FA09C11B2E7"; each read yields a new
        /// value, and only Mac persists one.
        /// </summary>
        private static string FakeMac
        {
            get
            {
                Random random = new Random();
                string res = String.Format("macaddress-{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}", //使用十六进制mac标识方式
                                                           random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"),
                                                           random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"),
                                                           random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"),
                                                           random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"), random.Next(0, 16).ToString("X"));
                return res.ToUpper();
            }
        }

        /// <summary>
        /// With no CacheFolder setting the root is the user's Personal folder plus the edition
        /// folder name; otherwise it is that folder combined with the edition name. Both forms end
        /// in a backslash, which the files/images/voices/videos getters depend on because they
        /// append to it by plain concatenation.
        /// </summary>
        public static string CacheDir
        {
            get
            {
                string dir = Properties.Settings.Default.CacheFolder;
                if (string.IsNullOrEmpty(dir)) {
                    dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + Res.Editon.CacheFolderName + "\\";
                } else {
                    dir = Path.Combine(Properties.Settings.Default.CacheFolder, Res.Editon.CacheFolderName + "\\");
                }
                // Despite its name, isExists is true when the folder is missing, which is when it
                // gets created.
                bool isExists = !Directory.Exists(dir);
                if (isExists) {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
            // Only changes the in-memory setting; nothing here calls Save, so the value is not
            // written to disk by this setter.
            set
            {
                Properties.Settings.Default.CacheFolder = value;
            }
        }
        /// <summary>
        /// Unlike CacheDir, this path is only computed and never created here.
        /// </summary>
        public static string AllCacheDir
        {
            get
            {
                return Path.Combine(CacheDir, "Account");
            }
        }
        /// <summary>
        /// For AccountID 12 this is "&lt;cache root&gt;\12\"; the folder is not created here.
        /// </summary>
        public static string AccountCacheDir
        {
            get
            {
                return Path.Combine(CacheDir, AccountID.ToString() + "\\");
            }
        }
        /// <summary>
        /// For AccountID 12 and OperatorID 5 this is "&lt;cache root&gt;\12\5\"; it is not created
        /// here.
        /// </summary>
        public static string OperatorCacheDir
        {
            get
            {
                return Path.Combine(CacheDir, AccountID.ToString() + "\\" + OperatorID.ToString() + "\\");
            }
        }
        public static string CacheFileDir
        {
            get
            {
                // Relies on CacheDir's trailing backslash, giving e.g. "<cache root>\12\files"
                // with no trailing slash; CreateDirectory also creates the account folder if it is
                // missing.
                string res = CacheDir + AccountID.ToString() + "\\files";
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }
        public static string CacheImageDir
        {
            get
            {
                // Same pattern as CacheFileDir, with the "images" subfolder created on demand.
                string res = CacheDir + AccountID.ToString() + "\\images";
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }
        public static string CacheVoiceDir
        {
            get
            {
                // Same pattern again for "voices".
                string res = CacheDir + AccountID.ToString() + "\\voices";
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }
        public static string CacheVideoDir
        {
            get
            {
                // Same pattern again for "videos".
                string res = CacheDir + AccountID.ToString() + "\\videos";
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }
        public static string AccountCookiesDir
        {
            get
            {
                // Per-account folder for browser cookies, so accounts on one machine keep separate
                // cookie stores; created on first read.
                string res = Path.Combine(CacheDir, Config.AccountID + "\\cefsharp_cookies");
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }

        /// <summary>
        /// The install folder, so SoundDir and ToolsDir point at files shipped with the application
        /// and are never created.
        /// </summary>
        public static string AppStartPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static string SoundDir { get { return Path.Combine(AppStartPath, "sound"); } }
        public static string CustomSoundDir
        {
            get
            {
                // Per-account folder for custom reminder sounds, separate from the bundled
                // SoundDir; created on first read.
                string res = Path.Combine(CacheDir, Config.AccountID + @"\sound");
                bool isExists = !Directory.Exists(res);
                if (isExists) {
                    Directory.CreateDirectory(res);
                }
                return res;
            }
        }
        public static string ToolsDir { get { return Path.Combine(AppStartPath, "tools"); } }

        /// <summary>
        /// 按路径键取缓存文件夹: files, images, voices, videos, sound; null for any other key.
        /// </summary>
        public static string GetPathForKey(string key)
        {
            // Keys are matched exactly and case-sensitively, e.g. "Images" returns null; every
            // matched branch creates its folder as a side effect.
            switch (key)
            {
                case "files": return CacheFileDir;
                case "images": return CacheImageDir;
                case "voices": return CacheVoiceDir;
                case "videos": return CacheVideoDir;
                case "sound": return CustomSoundDir;
                default: return null;
            }
        }

        /// <summary>
        /// 按路径键取用户文件夹: the key's folder under the operator's own cache folder.
        /// </summary>
        public static string GetUserPathForKey(string key)
        {
            // GetPathForKey is used here only as a check that the key is known, but it still
            // creates the account-level folder; the returned operator-level path, e.g. "<cache
            // root>\12\5\images", is not created.
            return GetPathForKey(key) == null ? null : Path.Combine(OperatorCacheDir, key);
        }

        public static string LocalPath_User_Image { get { return GetUserPathForKey("images"); } }

        //服务器主URL
        public static string ServiceURL = "http://webim.chat.example";
        //服务器URL
        public static string ServerURL = string.Empty;
        //页面回调
        public static class JsCallbackSiteOp
        {
            public const string upload_success = "upload_success";
        }
        /// <summary>
        /// Stored as a string flag: "0" sends files uncompressed, "1" compresses them.
        /// </summary>
        public static string Compress = "0";                           //发送文件时压缩：1压缩（ConstString.OPT_COMPRESS_ON）
        //文件下载URL
        public static string DownloadURL { get { return ServerURL + "/download"; } }
        //文件本地URL
        public static string LocalURL { get { return "http://wv.local/"; } }
        //静态文件URL
        public static string StaticFileHost = string.Empty;

        //网站URL
        public static string WebURL = string.Empty;
        //接口URL
        public static string APIURL = string.Empty;
        //敏感词过滤接口
        public static string FilterArgotAPI = string.Empty;
        //网站URL
        public static string FaceURL = string.Empty;
        //客户端升级URL
        public static string UpdateURL = "http://rj.chat.example/product/update/check/";

        //自动回复机器人-工号
        public static int RobotID = 0;
        //自动回复机器人-昵称
        public static string RobotName = string.Empty;
        //自动回复机器人-个性签名
        public static string RobotSignature = string.Empty;
        //自动回复机器人-头像
        public static string RobotAvatar = string.Empty;

        //聊天室类型定义
        public static int ChatTypeBest_O { get; set; }
        public static int ChatTypeBest_V { get; set; }
        public static int ChatTypeGood_O { get; set; }
        public static int ChatTypeGood_V { get; set; }
        public static int ChatTypeNormal_O { get; set; }
        public static int ChatTypeNormal_V { get; set; }
        /// <summary>
        /// Parses three "V,O" pairs, one per tier, with the V part assigned before the O part; e.g.
        /// best = "8,6" sets ChatTypeBest_V = 8 and ChatTypeBest_O = 6.
        /// </summary>
        public static void SetChatType(string best, string good, string normal) {
            try {
                string[] args = null;
                // Defaults are restored first on every call, so a tier whose input cannot be used
                // keeps 10, 3 or 1 rather than an earlier value.
                ChatTypeBest_V = ChatTypeBest_O = 10;
                ChatTypeGood_V = ChatTypeGood_O = 3;
                ChatTypeNormal_V = ChatTypeNormal_O = 1;
                // A single null or empty argument leaves all three tiers at their defaults, even
                // when the other two are valid.
                if (string.IsNullOrEmpty(best) || string.IsNullOrEmpty(good) || string.IsNullOrEmpty(normal)) {
                    return;
                }
                // RemoveEmptyEntries makes "8,,6" still give two parts; input such as "8" or
                // "8,6,4" has the wrong count and leaves this tier at its default.
                args = best.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 2) {
                    ChatTypeBest_V = CheckData.Check_Int(args[0]);
                    ChatTypeBest_O = CheckData.Check_Int(args[1]);
                }
                args = good.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 2) {
                    ChatTypeGood_V = CheckData.Check_Int(args[0]);
                    ChatTypeGood_O = CheckData.Check_Int(args[1]);
                }
                args = normal.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (args.Length == 2) {
                    ChatTypeNormal_V = CheckData.Check_Int(args[0]);
                    ChatTypeNormal_O = CheckData.Check_Int(args[1]);
                }
            } catch (Exception ex) {
                // An exception is only logged, so tiers already parsed keep their new values and
                // later tiers keep the defaults.
                LogHelper.Log("加载聊天室类型定义.失败" + ex);
            }
        }
        public static string AppVersion
        {
            get
            {
                // Read from the executable's file version resource on every access rather than
                // cached.
                System.Diagnostics.FileVersionInfo myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                return myFileVersion.FileVersion;
            }
        }

        //呼叫类型: 0 退出时由页面注销
        public static int CallType = 0;

        //客户资料: the visitor id field and its cache key
        public const string visitorid = "visitorid";
        /// <summary>
        /// Format string whose {0} receives the visitor id, e.g. "CacheCustomerInfo_abc" for
        /// visitor "abc".
        /// </summary>
        public const string CacheCustomerInfo_visitorid = "CacheCustomerInfo_{0}";

        public static string CustomerFields = string.Empty;
        public static string CustomerFollowState = string.Empty;

        #endregion 基本参数

        #region "系统密码定义"

        //用户本地密钥：数据安全管理
        public static int DataAccessSecretEnable = 0;
        public static string DataAccessSecret = string.Empty;

        public static string DataAccessPages = string.Empty;

        /// <summary>
        /// Static field initializers run before the static constructor body, so EncryptKey already
        /// holds its initial literal here and is replaced by the decrypted result before any other
        /// member of Config is used.
        /// </summary>
        static Config() {
            //加密密钥
            EncryptKey = Encryption.Decrypt("DECRYPT_KEY_PLACEHOLDER", EncryptKey);
        }

        //加密密钥
        public static string EncryptKey = "ENCRYPT_KEY_PLACEHOLDER";

        public static string EmbeddedDomain = "rj.chat.example";

        #endregion 系统密码定义

        //语言定义
        public static Dictionary<string, string> LocalSettings { get; set; }

        //代理设置: the local setting names that SetProxy reads and the login page saves
        public const string setproxy = "UseProxy";
        /// <summary>
        /// SetProxy reads these same names as literal strings, and it also reads "ProxyDomain",
        /// which has no constant here.
        /// </summary>
        public const string proxyip = "ProxyURLHost";
        public const string proxyport = "ProxyPort";
        public const string proxyuser = "ProxyUser";
        public const string proxypwd = "ProxyPassword";
        public static void SetProxy() {
            try {
                // The generic getter parses the stored text as JSON, so "1" enables the proxy
                // while an empty or unparsable value becomes 0 and leaves it off.
                bool rc = GetLocalSettingValue<int>("UseProxy") > 0;
                string proxyURLHost = GetLocalSettingValue("ProxyURLHost");
                int proxyPort = GetLocalSettingValue<int>("ProxyPort");
                string proxyUser = GetLocalSettingValue("ProxyUser");
                string proxyPassword = GetLocalSettingValue("ProxyPassword");
                string proxyDomain = GetLocalSettingValue("ProxyDomain");
                WebRequest.DefaultWebProxy = null;
                if (rc && !string.IsNullOrEmpty(proxyURLHost)) {
                    if (!proxyURLHost.ToLower().StartsWith("http://")) {
                        proxyURLHost = "http://" + proxyURLHost;
                    }
                    WebProxy proxy = new WebProxy(new Uri(proxyURLHost + ":" + proxyPort.ToString()));
                    WebRequest.DefaultWebProxy = proxy;
                    // A domain selects three-part credentials; without one, a user name alone
                    // selects user and password; with neither, the proxy is used without
                    // credentials.
                    if (!string.IsNullOrEmpty(proxyDomain)) {
                        WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(proxyUser, proxyPassword, proxyDomain);
                    } else if (!string.IsNullOrEmpty(proxyUser)) {
                        WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(proxyUser, proxyPassword);
                    }
                }
            } catch (Exception ex) {
                // Failures such as a malformed host that Uri rejects are only logged; the proxy
                // stays cleared, or stays set without credentials if the error came later.
                LogHelper.Log("SetProxy. 设置异常. ex" + ex);
            }
        }

        /// <summary>
        /// Returns an empty string when LocalSettings is still null, even though the resource
        /// fallback exists, and also for any kind not handled below. For each kind the configured
        /// path is used only if the file exists; otherwise a bundled file from SoundDir is used,
        /// and that file's existence is not checked.
        /// </summary>
        public static string GetSoundFile(Enums.EnumRemindKind kind) {
            string result = string.Empty;
            if (LocalSettings == null) {
                return result;
            }
            if (kind == Enums.EnumRemindKind.NewChat) {
                result = GetLocalSettingValue("Remind_NewChat");
                if (string.IsNullOrEmpty(result) || !File.Exists(result)) {
                    result = Path.Combine(Config.SoundDir, "sound04.wav");
                }
            } else if (kind == Enums.EnumRemindKind.NewMsg) {
                result = GetLocalSettingValue("Remind_NewMsg");
                if (string.IsNullOrEmpty(result) || !File.Exists(result)) {
                    result = Path.Combine(Config.SoundDir, "soundtip.wav");
                }
            } else if (kind == Enums.EnumRemindKind.NewVisitor) {
                result = GetLocalSettingValue("Remind_NewVisitor");
                if (string.IsNullOrEmpty(result) || !File.Exists(result)) {
                    result = Path.Combine(Config.SoundDir, "soundwait.wav");
                }
            } else if (kind == Enums.EnumRemindKind.NewWait) {
                result = GetLocalSettingValue("Remind_NewWait");
                if (string.IsNullOrEmpty(result) || !File.Exists(result)) {
                    result = Path.Combine(Config.SoundDir, "soundnew.wav");
                }
            }
            return result;
        }

        /// <summary>
        /// 获取本地设置值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetLocalSettingValue(string name) {
            string result;
            // An entry in LocalSettings, even an empty one, overrides the resource; otherwise the
            // resource string of the same name is used, which is null when no such resource
            // exists.
            if (LocalSettings != null && LocalSettings.ContainsKey(name)) {
                result = LocalSettings[name];
            } else {
                result = Res.Default.ResourceManager.GetString(name);
            }
            return result;
        }
        //获取设置
        public static T GetLocalSettingValue<T>(string name) {
            // Strings are returned as raw text through ChangeType, while every other type is
            // parsed as JSON, e.g. "5" becomes 5 and "true" becomes true. An empty or missing
            // value, or one that fails to parse, yields default(T), and a parse failure is also
            // logged together with the text.
            T result;
            string localValue = GetLocalSettingValue(name);
            try {
                if (string.IsNullOrEmpty(localValue)) {
                    result = default(T);
                } else {
                    if (typeof(T).Name.Equals(typeof(string).Name)) {
                        result = (T)Convert.ChangeType(localValue, typeof(T));
                    } else {
                        result = JsonConvert.DeserializeObject<T>(localValue);
                    }
                }
            } catch (Exception ex) {
                LogHelper.Log("GetLocalSettingValue.转换为指定类型." + ex.ToString()+".s:"+ localValue);
                result = default(T);
            }
            return result;
        }

        /// <summary>
        /// 设置本地设置值
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void UpdateLocalSetting(string name, string value, int op = 0) {
            // Does nothing while LocalSettings is null. Otherwise the in-memory value is updated
            // before the data layer is asked to store it, so a storage failure is only logged and
            // the in-memory change stays.
            try {
                if (LocalSettings == null)
                    return;
                LocalSettings[name] = value;
                var data = new Data.LocalSettingData();
                Models.LocalSettingItem item = new Models.LocalSettingItem();
                item.name = name;
                item.value = value;
                item.op = op;
                data.AddOrUpdateLocalSetting(item);
            } catch (Exception ex) {
                LogHelper.Log("更新本地历史设置.失败." + ex);
            }
        }

        /// <summary>
        /// Applies every pair in memory first and then stores the whole list with one
        /// AddLocalSetting call, returning that call's result. It returns false when LocalSettings
        /// is null or an exception is caught, including a null dic; in-memory changes made before a
        /// failure are kept.
        /// </summary>
        public static bool UpdateLocalSetting(Dictionary<string, string> dic, int op = 0) {
            try {
                if (LocalSettings == null) return false;
                List<Models.LocalSettingItem> list = new List<Models.LocalSettingItem>();
                foreach (KeyValuePair<string, string> values in dic) {
                    LocalSettings[values.Key] = values.Value;
                    list.Add(new Models.LocalSettingItem {
                        name = values.Key,
                        value = values.Value,
                        op = op
                    });
                }
                var data = new Data.LocalSettingData();
                return data.AddLocalSetting(list);
            } catch (Exception ex) {
                LogHelper.Log("更新本地历史设置.失败." + ex);
                return false;
            }
        }

        #region 界面语言

        /// <summary>
        /// 根据语言类型获取语言key
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        public static string GetLngFromKey(string lng) {
            // Null or empty input, and any name not listed below, falls back to String48. Matching
            // is case-insensitive, e.g. "ZH-CN" gives String47 and "fr-fr" gives String48.
            string result = Res.Public.String48;
            if (string.IsNullOrEmpty(lng)) {
                return result;
            }
            lng = lng.ToLower();
            switch (lng) {
                case "chinese":
                case "zh-hans":
                case "zh-hant":
                case "zh-hk":
                case "zh-cn":
                    result = Res.Public.String47;
                    break;
                case "english":
                case "english (united states)":
                case "en-us":
                    result = Res.Public.String48;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 根据语言类型获取语言key
        /// </summary>
        /// <param name="lng"></param>
        /// <returns></returns>
        public static string GetLngKey(string lng) {
            // Unlike GetLngFromKey, empty input returns the saved Language setting, or String48
            // when that is empty too, and an unlisted value is returned unchanged with its
            // original casing, e.g. "de-DE" stays "de-DE". The Chinese labels are also accepted as
            // input.
            string result = Properties.Settings.Default.Language;
            if (string.IsNullOrEmpty(lng)) {
                return string.IsNullOrEmpty(result) ? Res.Public.String48 : result;
            }
            string tempLng = lng;
            lng = lng.ToLower();
            switch (lng) {
                case "简体中文":
                case "chinese":
                case "zh-hans":
                case "zh-hant":
                case "zh-hk":
                case "zh-cn":
                    result = Res.Public.String47;
                    break;
                case "english":
                case "英语":
                case "en-us":
                    result = Res.Public.String48;
                    break;
                default:
                    result = tempLng;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Built once and then cached in _LngDic, so changing the Language setting later does not
        /// rebuild it. The same three keys (String47, String48, String25) always map to String53,
        /// String54 and String55; only the order in which they are added changes, with the current
        /// language added first.
        /// </summary>
        public static Dictionary<string, string> LngDic {
            get {
                if (_LngDic != null) return _LngDic;
                _LngDic = new Dictionary<string, string>();
                string defLng = GetLngKey(Properties.Settings.Default.Language);
                if (defLng == Res.Public.String47) {
                    _LngDic.Add(Res.Public.String47, Res.Public.String53);
                    _LngDic.Add(Res.Public.String48, Res.Public.String54);
                    _LngDic.Add(Res.Public.String25, Res.Public.String55);
                } else if (defLng == Res.Public.String25) {
                    _LngDic.Add(Res.Public.String25, Res.Public.String55);
                    _LngDic.Add(Res.Public.String48, Res.Public.String54);
                    _LngDic.Add(Res.Public.String47, Res.Public.String53);
                } else {
                    _LngDic.Add(Res.Public.String48, Res.Public.String54);
                    _LngDic.Add(Res.Public.String47, Res.Public.String53);
                    _LngDic.Add(Res.Public.String25, Res.Public.String55);
                }

                return _LngDic;
            }
        }

        private static Dictionary<string, string> _LngDic = null;

        /// <summary>
        /// Returns the display name for a known key and the input itself for anything else; a null
        /// lng makes ContainsKey throw.
        /// </summary>
        public static string GetLngName(string lng) {
            string result;
            if (LngDic.ContainsKey(lng)) {
                result = LngDic[lng];
            } else {
                result = lng;
            }
            return result;
        }

        #endregion 界面语言

    }
}
