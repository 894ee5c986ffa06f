/*
 * Answers the analysis page's requests from the embedded browser. Each public method checks the
 * callback, does its work on a Task.Run task and replies with a JSON string through ExecuteAsync.
 * robotGetAnalysisInit picks one list by the Type field and attaches date options to each entry,
 * and robotGetAnalysisOther returns access-entry data. robotGetSessionRecord builds session groups
 * from the _SessionList field, and its noMore flag reads _PageNum, the page counter that the
 * ignore-list methods of this class reset and advance.
 */
using CefSharp;
using LandaTix.Manager;
using NPOI.OpenXmlFormats;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 机器人分析内容相关
    /// </summary>
    public partial class JSMain
    {

        /// <summary>
        /// 获取小i分析页面数据
        /// </summary>
        public void robotGetAnalysisInit(IJavascriptCallback callback, string param)
        {
            // Both guards run before the task starts, so a missing or unusable callback gets no
            // reply at all.
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() =>
            {
                JObject jobj = JObject.Parse(param);
                // Casting a missing Type gives null, and the + "" turns it into an empty string.
                // No branch below then matches, jarr stays an empty array, and the reply carries
                // data: [].
                string type = (string)jobj["Type"] + "";
                JArray jarr = new JArray();
                if (!string.IsNullOrEmpty(type) && type.Equals("SeekAnswer"))
                {
                    //为获取到答案列表
                    jarr = AnalysisManager.GetInstance().getSeekAnswerList();
                }
                else if ((!string.IsNullOrEmpty(type) && type.Equals("BugQuestion")))
                {
                    //BUG列表
                    jarr = AnalysisManager.GetInstance().getBugAnalysisList();
                }
                else if ((!string.IsNullOrEmpty(type) && type.Equals("TopHit")))
                {
                    //ToHit
                    jarr = AnalysisManager.GetInstance().getTopHitList();
                }
                // Each list entry gets its own slice of the array from GetLastFifteenDays. Entry i
                // passes start 7 - i with Ar.Count as the second bound, so entry 0 uses 7, entry 1
                // uses 6 and entry 2 uses 5.
                var Ar = JArrayUntils.GetLastFifteenDays();
                for (int i = 0; i < jarr.Count; i++)
                {
                    jarr[i]["DateOption"] = JsonFormatUtils.GetSubJArray(Ar, 7 - i, Ar.Count);
                }
                JObject retData = new JObject();
                retData["data"] = jarr;
                retData["commitResult"] = true;
                retData["returnResult"] = "请求分析数据成功";
                callback.ExecuteAsync(retData.ToString(), true);
            });
        }
        /// <summary>
        /// 获取小i分析页面其他数据
        /// </summary>
        public void robotGetAnalysisOther(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() =>
            {
                // Unlike robotGetAnalysisInit, param is not read here, and the manager's result is
                // placed under data as returned.
                var  ar=   AnalysisManager.GetInstance().analysisAccessEntry();
                JObject retData = new JObject();
                retData["data"] = ar;
                retData["commitResult"] = true;
                retData["returnResult"] = "请求分析数据成功";
                callback.ExecuteAsync(retData.ToString(), true);
            });
        }


        #region 会话记录
        /// <summary>
        /// 获取会话记录
        /// </summary>
        public void robotGetSessionRecord(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() =>
            {
                JObject obj = new JObject();
                // Fetching only happens when _SessionList is empty. When it already holds
                // sessions, they are sent as they are and accountData is left out of the reply.
                if (this._SessionList.Count >= 1)
                {
                    //存在正确的数据
                }
                else
                {
                    //不存在正确的数据
                    JObject jobj = JObject.Parse(param);
                    string type = (string)jobj["Type"] + "";
                    var recordCount = 1;
                    var pageCount = 1;
                    int pageSize = 20;
                    List<CopyStandardQuestionManager.SessionData> tmpSessionList = new List<CopyStandardQuestionManager.SessionData>();
                    // SeekAnswer uses its own query while BugQuestion and TopHit share one. Any
                    // other Type leaves tmpSessionList empty, and of the manager's outputs only
                    // tmpSessionList is used afterwards.
                    if (!string.IsNullOrEmpty(type) && type.Equals("SeekAnswer"))
                    {
                        tmpSessionList = AnalysisManager.GetInstance().getSeekAnswerSession(0, jobj,
                            out recordCount, out pageCount, ref pageSize);
                    }
                    else if ((!string.IsNullOrEmpty(type) && type.Equals("BugQuestion"))
                        || (!string.IsNullOrEmpty(type) && type.Equals("TopHit")))
                    {
                        //BUG/TopHit
                        tmpSessionList = AnalysisManager.GetInstance().getTopHitAndBugSession(0, jobj,
                            out recordCount, out pageCount, ref pageSize);
                    }
                    analysisSessionData(tmpSessionList);
                    // accountData lists each distinct AccountName once, in first-seen order. For
                    // sessions from accounts A, B and A it holds two objects, A then B.
                    var a = tmpSessionList.Select(e => e.AccountName).Distinct().ToList();
                    JArray aArr = new JArray();
                    for (var i = 0; i < a.Count; i++)
                    {
                        JObject jo = new JObject();
                        jo.Add("AccountName", a[i]);
                        aArr.Add(jo);
                    }
                    obj["accountData"] = aArr;
                }
                // The reply is built from _SessionList rather than tmpSessionList. Each session
                // becomes a group holding its join time, joiner name and its items under data.
                JArray arrObj = new JArray();
                for (var i = 0; i < this._SessionList.Count; i++)
                {
                    JObject groupObj = new JObject();
                    groupObj["time"] = "" + this._SessionList[i].JoinInTime;
                    groupObj["joinin_name"] = this._SessionList[i].JoinInName;
                    JArray itemArr = new JArray();
                    List<CopyStandardQuestionManager.SessionItem> tmpItemList = this._SessionList[i].SessionItemList;
                    for (int j = 0; j < tmpItemList.Count; j++)
                    {
                        JObject itemObj = new JObject();
                        itemObj["time"] = "" + tmpItemList[j].CreateTime;
                        itemObj["nick_name"] = tmpItemList[j].NickName;
                        itemObj["content"] = tmpItemList[j].Content;
                        itemObj["isrobot"] = tmpItemList[j].IsRobot;
                        itemArr.Add(itemObj);
                    }
                    groupObj["data"] = itemArr;
                    arrObj.Add(groupObj);
                }
                obj["data"] = arrObj;
                obj["success"] = true;
                // noMore is only added when the two page fields are equal; otherwise the key is
                // absent rather than false.
                if (this._PageNum == this._PageCount)
                {
                    obj["noMore"] = true;
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }
        #endregion


    }
}
