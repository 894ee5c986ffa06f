/*
 * Serves the unknown-question pages: deleting an ignored question, a paged list, batch-updating
 * records, and turning one unknown question into a knowledge-base answer. Each public method
 * checks its inputs, runs the work on a Task.Run task through UnknownQuestionManager and replies
 * with JSON through the callback. Small private helpers build the success and failure replies.
 * Paging keeps its own counter, _UnknownPageNum, which init resets to 1 and each load advances
 * before fetching, so it never moves the ignore list's _PageNum.
 */
using CefSharp;
using LandaTix.Manager;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 机器人未命中问题相关接口
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 未命中问题列表当前页码
        /// </summary>
        private int _UnknownPageNum = 1;

        #region 忽略问题功能相关接口

        /// <summary>
        /// 删除忽略问题
        /// </summary>
        public void robotDelIngnoreQA(IJavascriptCallback callback, string param)
        {
            // An empty param returns before the callback checks and, like them, gives no reply.
            if (string.IsNullOrEmpty(param)) return;
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                JObject jo = JObject.Parse(param);
                // Missing fields turn into empty strings through + "", so the delete call receives
                // "" rather than null. Only groupid and question are sent.
                string groupid = (string)jo["QAGroupId"] + "";
                string question = (string)jo["question"] + "";
                string resAnswer = (string)jo["answer"] + "";
                string groupName = (string)jo["groupName"] + "";
                bool success = UnknownQuestionManager.GetInstance().netWorkRobotDeleteIgnoreQuesetion(groupid, question);
                if (success)
                {
                    delIgnoreQuestionResponseCallBack(callback, true);
                }
                else
                {
                    delIgnoreQuestionResponseCallBack(callback, false);
                }
            });
        }
     
        //删除忽略问题的响应
        private void delIgnoreQuestionResponseCallBack(IJavascriptCallback callback, bool success)
        {
            // Builds the delete reply and sends it itself, unlike batchUpdateFAQIDCallBack, which
            // returns the string for its caller to send.
            JObject returnResult = new JObject();
            if (success)
            {
                returnResult["success"] = true;
                returnResult["return_msg"] = "删除成功";
            }
            else
            {
                returnResult["success"] = false;
                returnResult["return_msg"] = "删除失败";
            }
            callback.ExecuteAsync(returnResult.ToString());
        }

        #endregion

        #region 未命中问题列表

        /// <summary>
        /// 未命中问题列表初始化
        /// </summary>
        public void robotUnknownInit(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                this._UnknownPageNum = 1;
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    int recordCount = 0;
                    int pageCount = 0;
                    int pageSize = 20;
                    // Init always asks for page 1 after resetting the counter. The out and ref
                    // figures are then copied onto the manager's result.
                    obj = UnknownQuestionManager.GetInstance().GetUnknownQuestionDetailsData("" + this._UnknownPageNum
                        , jobj, out recordCount, out pageCount, ref pageSize);
                    obj["PageSize"] = pageSize;
                    obj["RecordCount"] = recordCount;
                    obj["PageCount"] = pageCount;
                }
                catch (Exception ex)
                {
                    // Parse and manager errors both end here with the exception message, so a
                    // failure still gets a reply.
                    obj["success"] = false;
                    obj["return_msg"] = ex.Message;
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }

        /// <summary>
        /// 加载未命中问题列表
        /// </summary>
        public void robotGetUnknownList(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() =>
            {
                // The counter advances before the fetch, so after init the loads ask for pages 2,
                // 3, 4 and so on.
                this._UnknownPageNum++;
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    int recordCount = 0;
                    int pageCount = 0;
                    int pageSize = 20;
                    obj = UnknownQuestionManager.GetInstance().GetUnknownQuestionDetailsData("" + this._UnknownPageNum
                        , jobj, out recordCount, out pageCount, ref pageSize);
                    obj["PageSize"] = pageSize;
                    obj["RecordCount"] = recordCount;
                    obj["PageCount"] = pageCount;
                }
                catch (Exception ex)
                {
                    obj["success"] = false;
                    obj["return_msg"] = ex.Message;
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }

        #endregion

        #region 批量加入到待回复问题


        /// <summary>
        /// 批量更新待回复问题
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void robotBatchUpdateUnknownQA(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            // This empty check comes after the callback checks, and every failed guard returns
            // with no reply.
            if (string.IsNullOrEmpty(param)) return;
            Task.Run(() =>
            {
                JArray jarr = JArray.Parse(param);
                // param must be a JSON array of strings. For example, ["a","b"] becomes a two-item
                // list that is handed to the manager in one call.
                List<string> dataList = jarr.ToObject<List<string>>();
                bool success = UnknownQuestionManager.GetInstance().netWorkRobotBatchUpdateFAQIDByRecordID(dataList);
                string callBackStr = batchUpdateFAQIDCallBack(success);
                callback.ExecuteAsync(callBackStr);
            });
        }

        /// <summary>
        /// Turns the batch result into reply JSON. The success message tells the user the list
        /// refreshes after five minutes, a delay this code does not run itself.
        /// </summary>
        private string batchUpdateFAQIDCallBack(bool success)
        {
            JObject returnResult = new JObject();
            if (success)
            {
                returnResult["success"] = true;
                returnResult["return_msg"] = "操作成功，5分钟后自动更新列表。";
            }
            else
            {
                returnResult["success"] = false;
                returnResult["return_msg"] = "操作失败";
            }
            return returnResult.ToString();
        }
        #endregion

        #region 机器人未命中问题转答案
        /// <summary>
        /// 未命中问题转答案
        /// </summary>
        public void robotUnknownToAnswer(IJavascriptCallback callback, string param)
        {
            // All three guards sit in one condition, and failing any of them returns without a
            // reply.
            if (!string.IsNullOrEmpty(param) && callback != null && callback.CanExecute)
            {
                System.Action act = () =>
                {
                    JObject jo = JObject.Parse(param);
                    if (jo != null)
                    {
                        // These casts have no + "", so a missing field reaches the manager as null
                        // rather than an empty string.
                        string groupid = (string)jo["QAGroupId"];
                        string question = (string)jo["QuestionText"];
                        string resAnswer = (string)jo["ResAnswer"];
                        string groupName = (string)jo["QAGroupName"];
                        bool success = UnknownQuestionManager.GetInstance().netWorkRobotUnknownToAnswer(groupid, question, resAnswer);
                        if (success)
                        {
                            analysisResponseCallback(callback, true);
                        }
                        else
                        {
                            analysisResponseCallback(callback, false);
                        }
                    }
                };
                Task.Run(act);
            }
        }

        //未命中问题转答案的响应
        private void analysisResponseCallback(IJavascriptCallback callback, bool success)
        {
            // Sends the knowledge-base reply directly: success true with an added message, or
            // false with a failure message.
            JObject returnResult = new JObject();
            if (success)
            {
                returnResult["success"] = true;
                returnResult["return_msg"] = "添加知识库成功";
            }
            else
            {
                returnResult["success"] = false;
                returnResult["return_msg"] = "添加知识库失败";
            }
            callback.ExecuteAsync(returnResult.ToString());
        }

        #endregion


    }

}
