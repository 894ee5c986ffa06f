/*
 * Passes the message page's get, single-update and update-all requests, each with the page's
 * callback, to the base Reply helper on its /leave path.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// 留言
    /// </summary>
    public class LeavemsgDispose : PageDispose
    {
        public void GetLeaveMsg(string param, IJavascriptCallback callback)
        {
            Reply("/leave/get", param, callback);
        }

        public void UpdateLeaveMsg(string param, IJavascriptCallback callback)
        {
            Reply("/leave/update", param, callback);
        }

        public void UpdateAllLeaveMsg(string param, IJavascriptCallback callback)
        {
            Reply("/leave/updateall", param, callback);
        }
    }
}
