/*
 * Most members are one-line wrappers that choose an endpoint path and pass the page's parameter
 * string to Post. Only the table-header pair stays local, reading and writing a local setting.
 * Failures never reach the caller as exceptions: Post logs them with the path and builds the error
 * object with Reply.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace LandaTix.Code
{
    /// <summary>
    /// 工单与统计数据 (JSMain.StatsWorkOrders.cs): each member posts the page's parameters to the server and
    /// hands its reply ({ErrorCode, Message, Data}) back for the page; a failed request gives
    /// ErrorCode error. The work-order table header is a local setting.
    /// </summary>
    public static class DataCache
    {
        /// <summary>
        /// The request (data a JSON text or an object) and the server's reply, or ErrorCode error
        /// when it fails; CommonEvents posts the same way.
        /// </summary>
        internal static JObject Post(string path, object data)
        {
            try
            {
                var url = Config.ServerURL + path;
                var text = data as string;
                // A string is parsed as JSON before sending, and an empty string sends a null
                // body; any other object, or null, goes as it is. A string that is not valid JSON
                // throws here and so ends as an error reply.
                var response = HttpModule.HttpPost_WithAuth(url, text == null ? data : text.Length == 0 ? null : JToken.Parse(text));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A reply that parses to an array or a plain value gives null here and falls
                    // through to the log and error reply, as a non-200 status does.
                    var reply = JsonConvert.DeserializeObject(response.Html) as JObject;
                    if (reply != null)
                        return reply;
                }
                LogHelper.Log("请求失败：" + path + " " + response.Html);
            }
            catch (Exception ex)
            {
                LogHelper.Log("请求失败：" + path + " " + ex.ToString());
            }
            return Reply(EnumErrorCode.error, null);
        }

        private static JObject Reply(EnumErrorCode code, JToken data)
        {
            // Message is always empty and ErrorCode holds the enum's int value.
            return new JObject { ["ErrorCode"] = (int)code, ["Message"] = "", ["Data"] = data };
        }

        public static JObject 初始化工单(string param) { return Post("/Api/WxClient/WorkOrderInit", param); }
        public static JObject 获取列表(string param) { return Post("/Api/WxClient/GetWorkOrderList", param); }
        public static JObject 新增工单(string param) { return Post("/Api/WxClient/AddWorkOrder", param); }
        public static JObject 编辑工单(string param) { return Post("/Api/WxClient/EditWorkOrder", param); }
        public static JObject 批量编辑工单(string param) { return Post("/Api/WxClient/BatchEditWorkOrder", param); }
        public static JObject 批量删除工单(string param) { return Post("/Api/WxClient/BatchDelWorkOrder", param); }
        public static JObject 工单获取所有客服(string param) { return Post("/Api/WxClient/GetWorkOrderOperators", param); }
        public static JObject 工单详情(string param) { return Post("/chat/api/Chat/GetWorkOrder", param); }
        /// <summary>
        /// This endpoint takes no parameters, so the body is null.
        /// </summary>
        public static JObject 工单获取分类() { return Post("/Api/WxClient/GetWorkOrderTypes", null); }

        public static JObject 工单获取表头()
        {
            // Answers without a server call, with the stored header value as Data.
            return Reply(EnumErrorCode.success, Config.GetLocalSettingValue(Consts.LocalSetting_DefaultWorkOrderTableHeader));
        }

        public static JObject 工单设置表头(string param)
        {
            // Saves the page's header with the current operator id, then reads it back so the
            // reply shows what was stored.
            Config.UpdateLocalSetting(Consts.LocalSetting_DefaultWorkOrderTableHeader, param, Config.OperatorID);
            return 工单获取表头();
        }

        /// <summary>
        /// The statistics wrappers below follow the same pattern on the /Api/Statistic paths.
        /// </summary>
        public static JObject 获取对话统计数据(string param) { return Post("/Api/Statistic/GetDialogueStatistic", param); }
        public static JObject 获取工单统计(string param) { return Post("/Api/Statistic/GetWorkOrderStatistic", param); }
        public static JObject 获取客服工单统计(string param) { return Post("/Api/Statistic/GetOperatorWorkOrderStatistic", param); }
        public static JObject 获取客服工作量统计(string param) { return Post("/Api/Statistic/GetOperatorWorkloadStatistic", param); }
        public static JObject 获取评论统计(string param) { return Post("/Api/Statistic/GetCommentStatistic", param); }
        public static JObject 获取用户登录统计数据(string param) { return Post("/Api/Statistic/GetLoginStatistic", param); }
        public static JObject 获取在线统计数据(string param) { return Post("/Api/Statistic/GetOnlineStatistic", param); }
        public static JObject 导出登录日志(string param) { return Post("/Api/Statistic/ExportLoginLog", param); }
    }
}
