using System;

namespace LandaTix.Code.GlobalVar
{
    /// <summary>
    /// 客户端常量
    /// </summary>
    public static class ClientConstant
    {
        /// <summary>
        /// 页面调用后的等待（毫秒）
        /// </summary>
        public const int LoadingTimeDelayBind = 100;

        /// <summary>
        /// 程序目录（以分隔符结尾）
        /// </summary>
        public static string RootDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
