using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人未命中问题 (and the deletion of ignored ones)
    /// </summary>
    public class UnknownQuestionManager
    {
        private static readonly UnknownQuestionManager instance = new UnknownQuestionManager();

        public static UnknownQuestionManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 未命中问题列表: the page's filter, one page of pageSize.
        /// </summary>
        public JObject GetUnknownQuestionDetailsData(string pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            return RobotRequest.Page("GetUnknownList", pageNum, param, out recordCount, out pageCount, ref pageSize);
        }

        /// <summary>
        /// 删除忽略问题: the group's ignored question of that text.
        /// </summary>
        public bool netWorkRobotDeleteIgnoreQuesetion(string groupid, string question)
        {
            return RobotRequest.Done("DelIgnore", new { QAGroupId = groupid, question });
        }

        /// <summary>
        /// 批量加入待回复问题: the unknown questions' record ids.
        /// </summary>
        public bool netWorkRobotBatchUpdateFAQIDByRecordID(List<string> ids)
        {
            return RobotRequest.Done("BatchUpdateUnknown", new { ids });
        }

        /// <summary>
        /// 未命中问题转答案: a question and answer of the group added to the knowledge base.
        /// </summary>
        public bool netWorkRobotUnknownToAnswer(string groupid, string question, string answer)
        {
            return RobotRequest.Done("UnknownToAnswer", new { QAGroupId = groupid, question, answer });
        }
    }
}
