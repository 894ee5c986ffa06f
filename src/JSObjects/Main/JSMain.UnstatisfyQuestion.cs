/*
 * Serves the unsatisfied-question list and its batch delete. Unlike the other list pages, no page
 * counter is kept: init always asks for page "1", and later loads take the page from param's
 * PageNum. List replies copy the manager's paging figures onto its result. The batch delete turns
 * a JSON array of strings into one manager call, and delUnsatisfyQuestinoCallBack builds the reply
 * text.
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
    /// 机器人未满意问题相关
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 未满意问题列表初始化
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void robotUnsatisfyInit(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {

                JObject obj = new JObject();
                try
                {
                    // pageSize is an out argument here, so the 20 is always replaced by the
                    // manager's value; init does not read param.
                    int pageSize = 20;
                    string strPageNum = "1";
                    int recordCount = 0;
                    int pageCount = 0;
                    obj = UnSatisfyQuestionManager.GetInstance().getNetWorkRobotDissatifactionQuestionList(
                       strPageNum, out recordCount, out pageCount, out pageSize);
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

        /// <summary>
        /// 获取未满意问题的列表
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void robotGetUnsatisfyList(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    int pageSize = 20;
                    // A missing PageNum becomes an empty string and is passed on as the page,
                    // while {"PageNum":"3"} asks for page 3.
                    string strPageNum = (string)jobj["PageNum"] + "";
                    int recordCount = 0;
                    int pageCount = 0;
                    obj = UnSatisfyQuestionManager.GetInstance().getNetWorkRobotDissatifactionQuestionList(
                       strPageNum, out recordCount, out pageCount,out pageSize);
                    obj["PageSize"] = pageSize;
                    obj["RecordCount"] = recordCount;
                    obj["PageCount"] = pageCount;
                }
                catch (Exception ex)
                {
                    // Parse and manager failures both give success false with the exception
                    // message.
                    obj["success"] = false;
                    obj["return_msg"] = ex.Message;
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }

        //批量删除机器人未满意问题
        public void robotBacthDelUnsatisfyQA(IJavascriptCallback callback,string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            // This check comes after the callback guards, and an empty param returns without a
            // reply.
            if (string.IsNullOrEmpty(param)) return;
            Task.Run(() =>
            {
                JArray jarr = JArray.Parse(param);
                // Each array element must convert to a string. For example, ["x","y"] becomes a
                // two-item list that is deleted in a single manager call.
                List<string> dataList = jarr.ToObject<List<string>>();
                bool success = UnSatisfyQuestionManager.GetInstance().netWorkRobotBatchDelUnsatisfyQuestion(
                    dataList);
                string result = delUnsatisfyQuestinoCallBack(success);
                callback.ExecuteAsync(result);
            });
        }

        /// <summary>
        /// Returns the reply text instead of sending it, leaving the caller to pass it to
        /// ExecuteAsync.
        /// </summary>
        private string delUnsatisfyQuestinoCallBack(bool success)
        {
            JObject obj = new JObject();
            if (success)
            {
                obj["success"] = true;
                obj["return_msg"] = "删除成功";
            }
            else
            {
                obj["success"] = false;
                obj["return_msg"] = "删除失败";
            }
            return obj.ToString();
        }

    }
}
