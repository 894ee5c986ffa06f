namespace LandaTix.Code.Common
{
    /// <summary>
    /// 接口地址、页面函数和日志前缀: the texts JSMain.Connect.cs names as R.common.vistor.api_FetchSession and so on.
    /// </summary>
    public static class R
    {
        /// <summary>
        /// The hidden strings looked up by number (JSMain.MainConfig.cs): not decoded, every number reads as empty.
        /// </summary>
        public static string Get(int id)
        {
            return string.Empty;
        }

        public static class common
        {
            public static class vistor
            {
                //发起会话
                public const string api_FetchSession = "/chat/fetchsession";
                //发起/继续会话 (opid, remark)
                public const string api_FetchSession_NEW = "/chat/fetchsession_new";
            }

            public static class function_channel
            {
                //页面的发起会话函数, the session JSON and ")" follow
                public const string api_frontconnect = "miconn.callfun('frontConnect',";
            }
        }

        public static class error
        {
            public const string javainterface = "JS接口异常:";
        }
    }
}
