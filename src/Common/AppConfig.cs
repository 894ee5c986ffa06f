namespace LandaTix.Code.Common
{
    /// <summary>
    /// 应用配置: the local download folder and whether message contents are hidden, kept for the run.
    /// </summary>
    public class AppConfig
    {
        private static readonly AppConfig instance = new AppConfig();

        public static AppConfig GetInstance()
        {
            return instance;
        }

        // 文件下载文件夹
        public string DownloadingFolder { get; set; }

        // 隐藏消息内容
        public bool IfHideMsgContent { get; set; }
    }
}
