namespace LandaTix.Code
{
    /// <summary>
    /// 消息字段名 (MessageItem), for MessageCacheManager.UpdateMessageItem.
    /// </summary>
    public enum Message_Field
    {
        state,
        read
    }
}
