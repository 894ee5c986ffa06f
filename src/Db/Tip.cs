namespace LandaTix.Code.Db.DbPtListItem
{
    /// <summary>
    /// 快捷回复分组条目: the group endpoints, the reply's keys and the page's messages.
    /// </summary>
    public static class Tip
    {
        public const string m_Error_code = "code";
        public const string data = "data";
        public const string queryFastReplyGroupUrl = "/FastReplyGroup/QueryFastReplyGroupItems";
        public const string addFastReplyGroupUrl = "/FastReplyGroup/AddFastReplyGroupItem";
        public const string fastReplyGroupItemNotFound = "layer.msg('快捷回复分组";
        public const string jsMessageEnd = "');";
        public const string fastReplyGroupItemErrorCatch = "getFastReplyGroupItems";
        public const string queryFastReplyGroupErrorCatch = "queryFastReplyGroupItems";
        public const string addFastReplyGroupErrorCatch = "addFastreplyGroupItem";
    }
}
