/*
 * Passes the page's param to RobotApi.Call with action AddDict, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人添加关键词
    /// </summary>
    public class RobotDictsAddEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("AddDict", param, callback);
        }
    }
}
