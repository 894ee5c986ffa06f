/*
 * Passes the page's param to RobotApi.Call with action GetSingleQA, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 获取单条问答
    /// </summary>
    public class RobotGetSingleQAEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("GetSingleQA", param, callback);
        }
    }
}
