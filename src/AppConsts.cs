namespace LandaTix.Code
{
    /// <summary>
    /// 页面事件: the names of the main page's functions that FMain.OnJSEvent calls with the event's
    /// data (miconn.callfun('name', data);).
    /// </summary>
    public static class AppConsts
    {
        //打开会话：会话和它缓存的消息
        public const string JSLoadCurrentSession = "loadCurrentSession";
        //会话列表：坐席、分组、好友、会话
        public const string JSRefreshChatList = "refreshChatList";
        //快捷回复（搜索结果）和分组
        public const string JSLoadFastreply = "loadFastreply";
        //全局搜索：会话和同事
        public const string JSDialogSearch = "dialogSearch";
    }
}
