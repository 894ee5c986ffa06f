/*
 * Serves the ignored-question list one page at a time. robotIgnoreInit resets the shared _PageNum
 * to 1 and fetches that page, and each robotGetIgnoreList call advances the counter by one before
 * fetching. Both copy the paging figures onto the manager's result and reply with JSON, so init
 * must come before loads for the page numbers to line up.
 */
using CefSharp;
using LandaTix.Manager;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 机器人忽略问题相关
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 参数
        /// </summary>
        private int _PageNum = 1;

        /// <summary>
        /// 忽略列表初始化
        /// </summary>
        /// <param name="callback"></param>
        public void robotIgnoreInit(IJavascriptCallback callback,string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                // _PageNum is shared with the session-record reply, which compares it for its
                // noMore flag.
                this._PageNum = 1;
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    int recordCount = 0;
                    int pageCount = 0;
                    int pageSize = 20;
                    // The page number goes in as a string, and pageSize starts at 20 but comes
                    // back by ref possibly changed. All three figures are then written onto the
                    // result.
                    obj = IgnoreQuestionManager.GetInstance().GetIgnoreQuestionDetailsData(""+this._PageNum
                        , jobj, out recordCount,out pageCount,ref pageSize);
                    obj["PageSize"] = pageSize;
                    obj["RecordCount"] = recordCount;
                    obj["PageCount"] = pageCount;
                    
                }
                catch (Exception ex)
                {
                    // Any exception, a JSON parse error included, yields success false with its
                    // message. If the manager call threw, obj is still the empty object made
                    // above.
                    obj["success"] = false;
                    obj["return_msg"] = ex.Message;
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }

        /// <summary>
        /// 加载忽略列表
        /// </summary>
        public void robotGetIgnoreList(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() =>
            {
                // Incrementing first means the first load after init asks for page 2; three loads
                // ask for pages 2, 3 and 4.
                this._PageNum++;
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    int recordCount = 0;
                    int pageCount = 0;
                    int pageSize = 20;
                    obj = IgnoreQuestionManager.GetInstance().GetIgnoreQuestionDetailsData("" + this._PageNum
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

    }
}
