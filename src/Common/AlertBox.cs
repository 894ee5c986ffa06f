using LandaTix.Forms;
using Newtonsoft.Json;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 提示框: the open settings page shows the text (the title before it when there is one).
    /// </summary>
    public static class AlertBox
    {
        public static void ExecuteAsync(string title, string text)
        {
            FSettings form = FSettings.Instance;
            if (form == null)
            {
                LogHelper.Log("AlertBox:" + title + " " + text);
                return;
            }
            form.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(string.IsNullOrEmpty(title) ? text : title + "\n" + text) + ");");
        }
    }
}
