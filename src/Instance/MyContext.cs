using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaTix.Code.Instance
{
    /// <summary>
    /// 当前登录: who is logged in and where the server's robot methods are.
    /// </summary>
    public class MyContext
    {
        /// <summary>
        /// 当前坐席ID
        /// </summary>
        public string GetCurrentUserIDStr()
        {
            return Config.OperatorID.ToString();
        }

        /// <summary>
        /// 服务器方法地址: /Api/Robot/{method}, on Config.ServerURL when withServer, with the
        /// query's values when there are any.
        /// </summary>
        public string GetServerLocalMethodUrlBase(string method, bool withServer, Dictionary<string, string> query)
        {
            string url = (withServer ? Config.ServerURL : string.Empty) + "/Api/Robot/" + method;
            if (query != null) url += "?" + string.Join("&", query.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            return url;
        }
    }
}
