/*
 * Passes the history window's header setting and status query, each with its callback, to the base
 * Reply helper on /history paths.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// 历史记录窗口
    /// </summary>
    public class HiswinDispose : PageDispose
    {
        public void SetHeader(string param, IJavascriptCallback callback)
        {
            Reply("/history/setheader", param, callback);
        }

        public void GetStatus(string json, IJavascriptCallback callback)
        {
            Reply("/history/status", json, callback);
        }
    }
}
