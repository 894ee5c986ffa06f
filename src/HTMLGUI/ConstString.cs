namespace LandaTix.Code
{
    /// <summary>
    /// 选项取值
    /// </summary>
    public static class ConstString
    {
        /// <summary>
        /// 发送文件时压缩
        /// </summary>
        public const string OPT_COMPRESS_ON = "1";

        /// <summary>
        /// 回复的状态码
        /// </summary>
        public const string code = "code";
        public const string ERR_CODE = "err_code";
        public const string DATA = "data";
    }
}
