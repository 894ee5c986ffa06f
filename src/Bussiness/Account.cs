using System;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Bussiness
{
    /// <summary>
    /// 账号: this computer's binding to the operator's account at the server.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// 取消绑定设备: the server forgets this computer for the operator; false when it refuses.
        /// </summary>
        public bool UnBindDevice()
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/device/unbind", new { clientid = Config.ClientID, mac = Config.Mac });
            JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
            return jData != null && CheckData.Check_Int(jData["code"]) == 0;
        }
    }
}
