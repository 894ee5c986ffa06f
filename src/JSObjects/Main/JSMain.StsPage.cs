/*
 * Handles the statistics page requests, each on a background task that replies with a JSON string.
 * stsSource sends a fixed success reply. stsStatisticData and stsWebSite parse param, pass it to
 * StatisticManager, and forward either its object or an error.
 */
using CefSharp;
using LandaTix.Manager;
using NPOI.OpenXmlFormats;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 统计页面相关
    /// </summary>
    public partial class JSMain
    {

        #region 按钮分析
        /// <summary>
        /// 按钮分析
        /// </summary>
        public void stsSource(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                // param is not read, and the reply is always success true.
                JObject testObj = new JObject();
                testObj["success"] = true;
                callback.ExecuteAsync(testObj.ToString());
            });
        }
        #endregion

        #region 获取统计页面的数据
        /// <summary>
        /// 获取统计页面的数据
        /// </summary>
        public void stsStatisticData(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                try
                {
                    JObject jobj = JObject.Parse(param);
                    JObject obj = StatisticManager.GetInstance().GetStatisticPageData(jobj);
                    callback.ExecuteAsync(obj.ToString());
                }
                catch (Exception ex)
                {
                    JObject obj = new JObject();
                    obj["success"] = false;
                    // ex.ToString() puts the whole exception text, stack trace included, after the
                    // prefix, not just the message as the list methods do.
                    obj["return_msg"] = "请求失败" + ex.ToString();
                    callback.ExecuteAsync(obj.ToString());
                }
            });
        }
        #endregion


        /// <summary>
        /// 网站统计
        /// </summary>
        public void stsWebSite(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                JObject obj = new JObject();
                try
                {
                    JObject jobj = JObject.Parse(param);
                    obj = StatisticManager.GetInstance().GetWebsiteAccountDataForRobot(jobj);
                }
                catch (Exception ex)
                {
                    // When the parse or the manager call throws, obj is still the empty object
                    // from above, so the error reply has only these two fields.
                    obj["success"] = false;
                    obj["return_msg"] = "请求失败" + ex.ToString();
                }
                callback.ExecuteAsync(obj.ToString());
            });
        }

    }
}
