/*
 * Passes the page's param to RobotApi.Call with action GetDicts, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人关键词初始化
    /// </summary>
    public class RobotDictsInitEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("GetDicts", param, callback);
        }
    }
}
