using System;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人测试
    /// </summary>
    public class RobotTestManager
    {
        private static readonly RobotTestManager instance = new RobotTestManager();

        public static RobotTestManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 测试回答的接收方
        /// </summary>
        public Action<JObject> testAnswerMsgReceive;

        /// <summary>
        /// 发送测试问题: the page's {question} goes to the robot; its answer (success, answer,
        /// groupValue, groupName), or {success:false, return_msg}, goes to testAnswerMsgReceive.
        /// </summary>
        public void sendMsgToRobotToGetAnswer(string param)
        {
            JObject answer;
            try
            {
                answer = (JObject)RobotRequest.Post("Test", JObject.Parse(param));
            }
            catch (Exception ex)
            {
                LogHelper.Log("RobotTestManager -> sendMsgToRobotToGetAnswer 報錯： " + ex.ToString());
                answer = new JObject { ["success"] = false, ["return_msg"] = ex.Message };
            }
            testAnswerMsgReceive?.Invoke(answer);
        }
    }
}
