using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// CRM单项更新: the page's fields are merged into the cached customer record and posted to the
    /// server; nothing is answered to the page.
    /// </summary>
    public class SaveCRMInfoEvent
    {
        public void execute(string json)
        {
            try
            {
                JObject obj = JsonConvert.DeserializeObject(json) as JObject;
                if (obj == null) return;

                CRMCacheManager.SaveCustomerInfo(obj);
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Api/WxClient/SaveCustomer", obj);
                if (result.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    LogHelper.Log("保存客户信息失败：" + result.Html);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveCRMInfoEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
