using System.Linq;
using System.Windows.Forms;
using LandaTix.Code;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms.Board
{
    /// <summary>
    /// 会话消息列表: the conversation's message list, drawn by the main window's page.
    /// </summary>
    public static class BoardConversationMessageList
    {
        /// <summary>
        /// 会话的客户信息有更新: hands {visitorid, customerid, customer} to the page. Runs on the UI
        /// thread; does nothing while the main window is not open.
        /// </summary>
        public static void NoticeCustomerIDDynamicGet(JObject data)
        {
            FMain main = Application.OpenForms.OfType<FMain>().FirstOrDefault();
            if (main == null) return;
            main.ExecuteJavascript(JsCommand.NoticeCustomerIDDynamicGet + JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter) + JsCommand.ParamsCallback);
        }
    }
}
