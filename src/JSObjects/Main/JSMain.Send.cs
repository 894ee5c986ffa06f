using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 更新消息状态: the send result (zh: msgid, oi: clientmsgid, status) to the page.
        /// </summary>
        private void UpdateMessageStatus(JObject data)
        {
            parentForm.ExecuteJavascript(MessageJsHelper.CreateUpdateMessageStatus(data.ToString(Formatting.None)));
        }
    }
}
