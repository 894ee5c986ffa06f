/*
 * Fetches the robot analysis data from the server through RobotRequest. The three list calls post
 * the same GetAnalysis action and differ only in the Type they send; the access-entry call posts
 * with no body. Both session methods use one private helper, which asks RobotRequest.Page for one
 * page of GetAnalysisSessions and maps its data array to SessionData. Callers share one instance
 * through GetInstance, and the class keeps no state of its own.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LandaTix.Manager
{
    /// <summary>
    /// 机器人分析
    /// </summary>
    public class AnalysisManager
    {
        private static readonly AnalysisManager instance = new AnalysisManager();

        public static AnalysisManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 未获取到答案列表
        /// </summary>
        public JArray getSeekAnswerList()
        {
            // The cast assumes GetAnalysis replies with an array. Any other token type throws
            // InvalidCastException here.
            return (JArray)RobotRequest.Post("GetAnalysis", new { Type = "SeekAnswer" });
        }

        /// <summary>
        /// BUG列表
        /// </summary>
        public JArray getBugAnalysisList()
        {
            return (JArray)RobotRequest.Post("GetAnalysis", new { Type = "BugQuestion" });
        }

        /// <summary>
        /// 热门命中列表
        /// </summary>
        public JArray getTopHitList()
        {
            return (JArray)RobotRequest.Post("GetAnalysis", new { Type = "TopHit" });
        }

        /// <summary>
        /// 访问入口
        /// </summary>
        public JToken analysisAccessEntry()
        {
            return RobotRequest.Post("GetAnalysisAccessEntry", null);
        }

        /// <summary>
        /// 未获取到答案的会话
        /// </summary>
        public List<CopyStandardQuestionManager.SessionData> getSeekAnswerSession(int pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            // The two public session methods differ only in name. Which sessions come back depends
            // wholly on param.
            return getSession(pageNum, param, out recordCount, out pageCount, ref pageSize);
        }

        /// <summary>
        /// BUG/热门命中的会话
        /// </summary>
        public List<CopyStandardQuestionManager.SessionData> getTopHitAndBugSession(int pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            return getSession(pageNum, param, out recordCount, out pageCount, ref pageSize);
        }

        /// <summary>
        /// 会话记录: the sessions of the page's Type (and question), one page of pageSize.
        /// </summary>
        private List<CopyStandardQuestionManager.SessionData> getSession(int pageNum, JObject param, out int recordCount, out int pageCount, ref int pageSize)
        {
            JObject page = RobotRequest.Page("GetAnalysisSessions", pageNum, param, out recordCount, out pageCount, ref pageSize);
            // The page must hold a data field. Without it the indexer gives null and ToObject
            // throws.
            return page["data"].ToObject<List<CopyStandardQuestionManager.SessionData>>();
        }
    }
}
