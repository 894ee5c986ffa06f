/*
 * Lists and bulk-deletes the robot's unsatisfied questions through RobotRequest, using one shared
 * instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人未满意问题
    /// </summary>
    public class UnSatisfyQuestionManager
    {
        private static readonly UnSatisfyQuestionManager instance = new UnSatisfyQuestionManager();

        public static UnSatisfyQuestionManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 未满意问题列表: one page, of the server's page size.
        /// </summary>
        public JObject getNetWorkRobotDissatifactionQuestionList(string pageNum, out int recordCount, out int pageCount, out int pageSize)
        {
            // Here pageSize is an out parameter, but Page takes it by reference, so it must be
            // assigned first. It starts at 0 and ends up holding whatever Page leaves in it.
            pageSize = 0;
            return RobotRequest.Page("GetUnsatisfyList", pageNum, new JObject(), out recordCount, out pageCount, ref pageSize);
        }

        /// <summary>
        /// 批量删除未满意问题
        /// </summary>
        public bool netWorkRobotBatchDelUnsatisfyQuestion(List<string> ids)
        {
            // The ids are posted as a JSON property named ids, and the result is whatever
            // RobotRequest.Done reports.
            return RobotRequest.Done("DelUnsatisfy", new { ids });
        }
    }
}
