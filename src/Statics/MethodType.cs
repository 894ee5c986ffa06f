using System.ComponentModel;

namespace LandaTix.Code.Statics
{
    /// <summary>
    /// 请求类型: the description is the server action (/chat/…) the request goes to.
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// 加载更多历史消息
        /// </summary>
        [Description("messagehistory")]
        MessageHistroyGet,

        /// <summary>
        /// 置顶
        /// </summary>
        [Description("uptop")]
        STUpTop,

        /// <summary>
        /// 撤回消息
        /// </summary>
        [Description("undo")]
        STUndo,

        /// <summary>
        /// 重发消息
        /// </summary>
        [Description("resend")]
        STSend
    }
}
