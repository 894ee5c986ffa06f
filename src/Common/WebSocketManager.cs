using LandaTix.Code.HTMLGUI;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 实时连接管理: the client's live channel to the server is the main window's polling
    /// (SynchData); there is no WebSocket.
    /// </summary>
    public class WebSocketManager
    {
        public static readonly WebSocketManager Current = new WebSocketManager();

        /// <summary>
        /// 停止: the main window's polling stops.
        /// </summary>
        public void Stop()
        {
            ChatAction.MainForm?.StopSynch();
        }
    }
}
