/*
 * Passes the page's param to RobotApi.Call with action BatchUpdateQA, which posts it and answers
 * the callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 批量更新问答
    /// </summary>
    public class RobotBatchUpdateQAEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("BatchUpdateQA", param, callback);
        }
    }
}
