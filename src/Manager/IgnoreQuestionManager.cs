/*
 * Gets one page of the robot's ignored questions through RobotRequest.Page with the GetIgnoreList
 * action, using one shared instance.
 */
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人忽略问题
    /// </summary>
    public class IgnoreQuestionManager
    {
        private static readonly IgnoreQuestionManager instance = new IgnoreQuestionManager();

        public static IgnoreQuestionManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 忽略问题列表: the page's filter, one page of pageSize.
        /// </summary>
        public JObject GetIgnoreQuestionDetailsData(string pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            // The page number goes as a string. recordCount and pageCount are filled by the call,
            // and pageSize goes by reference, so the call may change it.
            return RobotRequest.Page("GetIgnoreList", pageNum, param, out recordCount, out pageCount, ref pageSize);
        }
    }
}
