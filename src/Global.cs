using System.Collections.Specialized;

namespace LandaTix.Code
{
    /// <summary>
    /// 当前登录: the logged-in operator's name.
    /// </summary>
    public static class Global
    {
        public static string Username { get { return Config.OperatorName; } }
    }

    /// <summary>
    /// 程序配置 (LandaTix.exe.config's appSettings)
    /// </summary>
    public static class ConfigurationManager
    {
        public static NameValueCollection AppSetting { get { return System.Configuration.ConfigurationManager.AppSettings; } }
    }
}
