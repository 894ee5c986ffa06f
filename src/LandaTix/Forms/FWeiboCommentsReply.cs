using LandaTix.Code.Base;

namespace LandaTix.Forms
{
    /// <summary>
    /// 回复微博评论: the reply's parameters (the page's JSON, its callback and the window).
    /// </summary>
    public static class FWeiboCommentsReply
    {
        public class CommentsReplyParam : FormParam { }
    }
}
