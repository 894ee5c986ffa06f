/*
 * Posts to the server's statistics API with auth and reshapes each reply into the success envelope
 * the statistics page reads. Both public calls go through Request, and they differ only in the
 * action name added to the URL.
 */
using System;
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 统计: the statistics page's figures from the server's statistics API ({ErrorCode, Message, Data}),
    /// answered as {success, data} or {success: false, return_msg}.
    /// </summary>
    public class StatisticManager
    {
        private static readonly StatisticManager instance = new StatisticManager();

        public static StatisticManager GetInstance()
        {
            return instance;
        }

        public JObject GetStatisticPageData(JObject param)
        {
            return Request("GetStatisticPageData", param);
        }

        public JObject GetWebsiteAccountDataForRobot(JObject param)
        {
            return Request("GetWebsiteAccountData", param);
        }

        private JObject Request(string action, JObject param)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Api/Statistic/" + action, param);
            JObject reply = result.JsonToObject<JObject>();
            // A reply that is not JSON, or that has a nonzero ErrorCode, becomes a failure. For
            // example, ErrorCode 3 gives {success:false, return_msg: Message}. With no JSON at
            // all, the raw response text becomes return_msg.
            if (reply == null || CheckData.Check_Int(reply["ErrorCode"]) != 0)
                return new JObject { ["success"] = false, ["return_msg"] = reply == null ? result.Html : CheckData.Check_String(reply["Message"]) };
            return new JObject { ["success"] = true, ["data"] = reply["Data"] };
        }
    }
}
