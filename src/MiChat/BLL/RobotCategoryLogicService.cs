using System;
using LandaTix.Code.Common;
using LandaTix.Manager;
using Newtonsoft.Json;

namespace MiChat.BLL
{
    /// <summary>
    /// 机器人问候语
    /// </summary>
    public class RobotCategoryLogicService
    {
        /// <summary>
        /// 问候语初始化: the robot's greeting for this operator, as JSON text; null when the server
        /// cannot give it.
        /// </summary>
        public string aPIResultGreetInit(string userid)
        {
            try
            {
                return RobotRequest.Post("GreetInit", new { userid }).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                LogHelper.Log("RobotCategoryLogicService -> aPIResultGreetInit 報錯： " + ex.ToString());
                return null;
            }
        }
    }
}
