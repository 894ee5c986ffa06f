/*
 * Passes the page's param to RobotApi.Call with action GetQAList, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 获取问答列表
    /// </summary>
    public class RobotGetQAlistEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("GetQAList", param, callback);
        }
    }
}
