/*
 * Passes the page's param to RobotApi.Call with action DelDict, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人删除关键词
    /// </summary>
    public class RobotDictsDelEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("DelDict", param, callback);
        }
    }
}
