namespace LandaTix.Code
{
    /// <summary>
    /// 页面函数的调用: each command opens a call of the page's function, the JSON argument follows
    /// and ParamsCallback closes it, e.g. FillClientSessions + "[...]" + ParamsCallback gives
    /// miconn.callfun('fillClientSessions',[...]);
    /// </summary>
    public static class JsCommand
    {
        public const string ParamsCallback = ");";

        //全部会话
        public const string FillClientSessions = "miconn.callfun('fillClientSessions',";
        //会话列表、当前会话、新消息的更新 (SynchPageData)
        public const string UpdateSessionList = "miconn.callfun('updateSessionList',";
        //通知数量（未读会话等）
        public const string RefreshNoticeNumber = "miconn.callfun('refreshNoticeNumber',";
        //未读通知、未处理留言、未处理工单的数量
        public const string LoadNoticeCount = "miconn.callfun('loadNoticeCount',";
        //访客正在输入
        public const string VisitorInputting = "miconn.callfun('visitorInputting',";
        //会话的客户信息更新
        public const string NoticeCustomerIDDynamicGet = "miconn.callfun('noticeCustomerIDDynamicGet',";
    }
}
