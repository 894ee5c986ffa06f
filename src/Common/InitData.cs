using System.IO;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 登录后的数据: what the custom-face and image-text-link calls read, from the logged-in
    /// Config, and the MySQL database (MySqlHelper) that holds their tables and System_Config.
    /// </summary>
    public static class InitData
    {
        public static string ServerURL
        {
            get { return Config.ServerURL; }
        }

        public static int AccountID
        {
            get { return Config.AccountID; }
        }

        public static string Jsessionid
        {
            get { return Config.SID; }
        }

        /// <summary>
        /// 本地文件目录: the account's file cache, with the Face folder the custom faces are saved in.
        /// </summary>
        public static string AppFileLocalPath
        {
            get
            {
                Directory.CreateDirectory(Config.CacheFileDir + "\\Face");
                return Config.CacheFileDir;
            }
        }

        public static MySqlHelper DataSql
        {
            get { return new MySqlHelper(); }
        }
    }
}
