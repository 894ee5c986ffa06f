/*
 * Passes the page's param to RobotApi.Call with action GetSingleQAInit, which posts it and answers
 * the callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 获取单条问答初始化
    /// </summary>
    public class RobotSingleInitEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("GetSingleQAInit", param, callback);
        }
    }
}
