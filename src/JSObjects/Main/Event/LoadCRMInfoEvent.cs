/*
 * Answers the page's request for one visitor's customer record as {visitorid, errno, data}. The
 * cache is read first. On a miss, SynchCommonData.SynchCustomer fills it and the cache is read
 * again, so the callback only ever sees what the cache holds. Dates go through
 * Consts.DateTimeConverter.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// CRM单项获取: the visitor's customer record from the cache, or else from the server.
    /// </summary>
    public class LoadCRMInfoEvent
    {
        public void execute(string visitorid, IJavascriptCallback callback)
        {
            // This is checked before any lookup, so no server sync is started when nobody can
            // receive the answer.
            if (callback == null || !callback.CanExecute) return;

            try
            {
                CustomerItem customer = CRMCacheManager.GetCacheCustomer(visitorid);
                if (customer == null)
                {
                    SynchCommonData.SynchCustomer(visitorid);
                    customer = CRMCacheManager.GetCacheCustomer(visitorid);
                }

                var result = new JObject();
                result.Add("visitorid", visitorid);
                // errno 1 with data null means the record was still missing after the sync. errno
                // 0 means data holds the record.
                result.Add("errno", customer == null ? 1 : 0);
                result.Add("data", customer == null ? null : JToken.FromObject(customer));
                callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
            }
            catch (Exception ex)
            {
                LogHelper.Log("LoadCRMInfoEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
