using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 页面事件: calls the page's function of that name (AppConsts) with the data, e.g.
        /// miconn.callfun('loadCurrentSession',{...});
        /// </summary>
        public void OnJSEvent(string name, JObject data)
        {
            ExecuteJavascript("miconn.callfun('" + name + "'," + (data == null ? "null" : data.ToString(Formatting.None)) + ");");
        }

        /// <summary>
        /// 页面提示: shows the text as the page's tip, miconn.callfun('loadTip',"保存成功");
        /// </summary>
        public void LoadTip(string text)
        {
            ExecuteJavascript("miconn.callfun('loadTip'," + JsonConvert.SerializeObject(text) + ");");
        }
    }
}
