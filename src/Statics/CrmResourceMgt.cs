using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code
{
    /// <summary>
    /// CRM资源: the CRM field definitions from the server, kept for the run and given to the page.
    /// </summary>
    public static class CrmResourceMgt
    {
        public static JObject Resource { get; private set; }

        public static void LoadCrmResource()
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/crm/resource");
            Resource = JsonConvert.DeserializeObject<JObject>(result.Html);
            HTMLGUI.ChatAction.MainForm?.OnJSEvent("crmReady", Resource);
        }
    }
}
