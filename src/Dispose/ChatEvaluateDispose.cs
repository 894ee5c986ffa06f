/*
 * Hands the page's evaluation JSON and its callback to the base Reply helper for the
 * /chat/evaluate path.
 */
using CefSharp;
using LandaTix.Forms;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// 会话评价
    /// </summary>
    public class ChatEvaluateDispose : PageDispose
    {
        public void Send(string json, IJavascriptCallback callback)
        {
            Reply("/chat/evaluate", json, callback);
        }
    }
}
