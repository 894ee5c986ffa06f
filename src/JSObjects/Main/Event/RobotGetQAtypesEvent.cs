/*
 * Passes the page's param to RobotApi.Call with action GetQATypes, which posts it and answers the
 * callback.
 */
using CefSharp;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 获取问答类型
    /// </summary>
    public class RobotGetQAtypesEvent
    {
        public void execute(string param, IJavascriptCallback callback)
        {
            RobotApi.Call("GetQATypes", param, callback);
        }
    }
}
