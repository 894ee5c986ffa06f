/*
 * Returns the visitor's work orders as {visitorid, errno: 0, data: [...]}. WorkOrderCacheManager
 * is read first. Only a null result, not an empty list, triggers SynchCommonData.SynchWorkOrders
 * and a second read, so a cached empty list never goes back to the server.
 */
using CefSharp;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 加载工单信息: the visitor's work orders from the cache, or else from the server.
    /// </summary>
    public class LoadWorkOrderInfoEvent
    {
        public void execute(string visitorid, IJavascriptCallback callback)
        {
            if (callback == null || !callback.CanExecute) return;

            try
            {
                var list = WorkOrderCacheManager.GetHistoryWorkOrders(visitorid);
                if (list == null)
                {
                    SynchCommonData.SynchWorkOrders(visitorid);
                    list = WorkOrderCacheManager.GetHistoryWorkOrders(visitorid);
                }

                var result = new JObject();
                result.Add("visitorid", visitorid);
                result.Add("errno", 0);
                // data is always an array: a list that is still null after the sync becomes []
                // rather than an error.
                result.Add("data", list == null ? new JArray() : JToken.FromObject(list));
                callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadWorkOrderInfoEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
