using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 工单页面操作 (JSMain.WorkOrderExport.cs).
    /// </summary>
    public enum Operate
    {
        reply,
        customertag,
        addprivatemessage,
        uploadImg
    }

    /// <summary>
    /// 工单页面事件 (JSMain.WorkOrderExport.cs), called on the UI thread: each posts what the page gave to the
    /// server and answers the page with the reply ({ErrorCode, Message, Data}), through the page's
    /// callback where it gave one, else through the main page's workOrderPage function.
    /// </summary>
    public static class CommonEvents
    {
        private static void Run(Action action)
        {
            Task.Run(() => Invoker.Exec(action));
        }

        /// <summary>
        /// 工单答复、客户标签、私信: the reply reaches the page as miconn.callfun('workOrderPage', operate, reply).
        /// </summary>
        public static void CallWorkOrderPage(Operate operate, string param, int id, string text)
        {
            FMain main = Application.OpenForms.OfType<FMain>().FirstOrDefault();
            Run(() =>
            {
                string path = operate == Operate.reply ? "/Api/WxClient/GetWorkOrderReplies"
                    : operate == Operate.customertag ? "/Api/WxClient/EditWorkOrderCustomerTags" : "/Api/WxClient/AddWorkOrderMessage";
                JObject reply = DataCache.Post(path, param);
                string js = string.Format("miconn.callfun('workOrderPage','{0}',{1});", operate, reply.ToString(Formatting.None));
                main?.SafeAction(() => main.ExecuteJavascript(js));
            });
        }

        /// <summary>
        /// 工单关联客户: param is 门店编号_工单编号.
        /// </summary>
        public static void workOrderGetCustomer(string param, IJavascriptCallback callback)
        {
            Run(() =>
            {
                string[] ids = CheckData.Check_String(param).Split('_');
                JObject reply = DataCache.Post("/Api/WxClient/GetWorkOrderCustomer", new { StoreId = ids[0], OrderId = CheckData.Check_Int(ids.Last()) });
                callback.ExecuteAsync(reply.ToString(Formatting.None));
            });
        }

        /// <summary>
        /// 设置工单关联客户: param is 门店编号_客户编号_工单编号.
        /// </summary>
        public static void workOrderEditCustomer(string param, IJavascriptCallback callback)
        {
            Run(() =>
            {
                string[] ids = CheckData.Check_String(param).Split('_');
                JObject reply = DataCache.Post("/Api/WxClient/EditWorkOrderCustomer", new { StoreId = ids[0], CustomerId = ids[1], OrderId = CheckData.Check_Int(ids[2]) });
                callback.ExecuteAsync(reply.ToString(Formatting.None));
            });
        }

        /// <summary>
        /// 选择图片: an image of at most maxsize MB is uploaded and the upload's reply goes to the
        /// callback; a larger one is refused with ErrorCode limit_error.
        /// </summary>
        public static void CallWorkOrderPageContinue(IJavascriptCallback callback, Operate operate, string maxsize, int id, string text)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = Res.Setting.String17;
            if (ofd.ShowDialog() != DialogResult.OK)
                return;
            string file = ofd.FileName;
            Run(() =>
            {
                JObject reply;
                if (new FileInfo(file).Length > CheckData.Check_Int(maxsize) * 1024L * 1024L)
                {
                    reply = new JObject { ["ErrorCode"] = (int)EnumErrorCode.limit_error, ["Message"] = "", ["Data"] = null };
                }
                else
                {
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/file/upload/chat", new List<FormItem>() { new FormItem() { Value = file, IsFile = true } });
                    reply = (result.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null)
                        ?? new JObject { ["ErrorCode"] = (int)EnumErrorCode.error, ["Message"] = "", ["Data"] = null };
                }
                callback.ExecuteAsync(reply.ToString(Formatting.None));
            });
        }

        /// <summary>
        /// 工单查询初始化: the work-order types and operators go to the page's function of that name;
        /// the callback then runs.
        /// </summary>
        public static void runwebjsFunction(string function, IJavascriptCallback callback)
        {
            FMain main = Application.OpenForms.OfType<FMain>().FirstOrDefault();
            Run(() =>
            {
                JObject reply = DataCache.Post("/Api/WxClient/WorkOrderInit", null);
                string js = function + "(" + reply.ToString(Formatting.None) + ");";
                main?.SafeAction(() => main.ExecuteJavascript(js));
                callback.ExecuteAsync();
            });
        }

        /// <summary>
        /// 工单查询: the page's query goes to the work-order list; its Data goes to the callback, an
        /// error's Message to errorCallback.
        /// </summary>
        public static void CallWOrkOrderQueryPage(string param, IJavascriptCallback callback, IJavascriptCallback errorCallback)
        {
            Run(() =>
            {
                JObject reply = DataCache.Post("/Api/WxClient/GetWorkOrderList", param);
                if (CheckData.Check_Int(reply["ErrorCode"]) == (int)EnumErrorCode.success)
                    callback.ExecuteAsync(JsonConvert.SerializeObject(reply["Data"], Formatting.None));
                else if (errorCallback != null)
                    errorCallback.ExecuteAsync(CheckData.Check_String(reply["Message"]));
            });
        }
    }
}
