using LandaTix.Code.Models;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 显示自己发送的语音: the message to the page before it is sent
        /// </summary>
        public void sendMyVoice(SessionItem session, string json)
        {
            ExecuteJavascript("miconn.callfun('sendMyVoice'," + json + ");");
        }
    }
}
