/*
 * Passes the page's param to RobotApi.Call with action BatchDelQA, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 批量删除问答
    /// </summary>
    public class RobotBatchDelQAEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("BatchDelQA", param, callback);
        }
    }
}
