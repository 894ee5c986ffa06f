/*
 * Passes the page's param to RobotApi.Call with action EditDict, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人编辑关键词
    /// </summary>
    public class RobotDictsEditEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("EditDict", param, callback);
        }
    }
}
