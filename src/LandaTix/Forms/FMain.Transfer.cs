/*
 * Stops the running _SynchData, if there is one.
 */
namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 停止轮询 (WebSocketManager.Stop)
        /// </summary>
        internal void StopSynch()
        {
            if (_SynchData != null) _SynchData.Stop();
        }
    }
}
