using System;
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人接口: the robot managers post to the server's robot API, whose reply is
    /// {ErrorCode, Message, Data}. A refused or failed request throws with the server's message.
    /// </summary>
    internal static class RobotRequest
    {
        public static JToken Post(string action, object body)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Api/Robot/" + action, body);
            JObject reply = result.JsonToObject<JObject>();
            if (reply == null) throw new Exception("网络请求失败");
            if ((int?)reply["ErrorCode"] != 0) throw new Exception(CheckData.Check_String(reply["Message"]));
            return reply["Data"];
        }

        /// <summary>
        /// 分页列表: page pageNum of the list the param filters, pageSize long (0: the server's size),
        /// as {success, data}, with the server's counts.
        /// </summary>
        public static JObject Page(string action, object pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            JObject body = (JObject)param.DeepClone();
            body["PageNum"] = JToken.FromObject(pageNum);
            if (pageSize > 0) body["PageSize"] = pageSize;
            JToken data = Post(action, body);
            recordCount = CheckData.Check_Int(data["RecordCount"]);
            pageCount = CheckData.Check_Int(data["PageCount"]);
            pageSize = CheckData.Check_Int(data["PageSize"]);
            return new JObject { ["success"] = true, ["data"] = data["data"] };
        }

        /// <summary>
        /// 提交操作: whether the server did it.
        /// </summary>
        public static bool Done(string action, object body)
        {
            try
            {
                Post(action, body);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("RobotRequest -> " + action + " 報錯： " + ex.ToString());
                return false;
            }
        }
    }
}
