namespace LandaTix.Code
{
    /// <summary>
    /// 设置窗口 (通知、外观、版本): the paths and reply keys these settings pieces read from Config.
    /// </summary>
    public partial class Config
    {
        // 回复中表示结果的键
        public const string Success = "code";
        // 新版本下载信息 (按程序文件的 MD5 查询)
        public static string DOWN_NEW { get { return ServerURL + "/download/new"; } }
    }
}
