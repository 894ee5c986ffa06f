using LandaTix.Code.HTMLGUI;
using LandaTix.Forms;

namespace LandaTix.Code
{
    /// <summary>
    /// 公众号会话: opens the conversation with the official account's visitor (its openid) in the
    /// main window, as the main page's loadCurrentSession does.
    /// </summary>
    public class OpenOfficialAccount
    {
        public static readonly OpenOfficialAccount Instance = new OpenOfficialAccount();

        public void OpenOfficialAccountChat(string openid)
        {
            FMain form = ChatAction.MainForm;
            if (form != null)
            {
                form.jsMain.loadCurrentSession(openid);
            }
        }
    }
}
