using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Manager;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        // 机器人分析的会话记录 (JSMain.Analysis.cs)
        private List<CopyStandardQuestionManager.SessionData> _SessionList = new List<CopyStandardQuestionManager.SessionData>();
        private int _PageCount;

        // 机器人测试的分组 (JSMain.RobotTest.cs): the group of the last answer
        private string _TestGroupId;
        private string _TestGroupName;

        /// <summary>
        /// 回调可执行
        /// </summary>
        private bool CanExecuteCallback(IJavascriptCallback callback)
        {
            return callback.CanExecute;
        }

        /// <summary>
        /// 后台执行
        /// </summary>
        private void RunAsync(Action action)
        {
            Task.Run(action);
        }

        /// <summary>
        /// 参数无效: the page named no request
        /// </summary>
        private bool IsInvalidParam(string param)
        {
            return string.IsNullOrWhiteSpace(param);
        }

        /// <summary>
        /// 会话记录: kept for the page's later calls
        /// </summary>
        private void analysisSessionData(List<CopyStandardQuestionManager.SessionData> list)
        {
            this._SessionList.AddRange(list);
        }

        /// <summary>
        /// 机器人测试的回答: to the page as miconn.callfun('robotTestAnswer', answer)
        /// </summary>
        private void _TestHandle(JObject answer)
        {
            if (CheckData.Check_Bool(answer["success"]))
            {
                this._TestGroupId = CheckData.Check_String(answer["groupValue"]);
                this._TestGroupName = CheckData.Check_String(answer["groupName"]);
            }
            ExecuteJs("robotTestAnswer", answer);
        }
    }
}
