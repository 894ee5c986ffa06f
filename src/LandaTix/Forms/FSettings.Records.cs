using System.Windows.Forms;
using Newtonsoft.Json;

namespace LandaTix.Forms
{
    /// <summary>
    /// What the records, uploads and download-folder pieces ask of the settings window.
    /// </summary>
    public partial class FSettings
    {
        // 程序名 (the tip's title)
        internal static string APP_NAME { get { return LandaTix.Res.Editon.AppTitle; } }

        // 显示消息内容 (checked when message contents are hidden)
        internal CheckBox checkBoxShowMsgContent = new CheckBox();

        internal static class UserMenu
        {
            // 提醒设置中"显示消息内容"的键
            internal const string showMsgContentkey = "showMsgContent";
        }

        /// <summary>
        /// 错误提示: the text as the page's tip.
        /// </summary>
        internal void ToastError(string text)
        {
            ExecuteJavascript("layer.msg(" + JsonConvert.SerializeObject(text) + ");");
        }
    }
}
