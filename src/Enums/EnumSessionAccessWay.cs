namespace LandaTix.Code.Enums
{
    /// <summary>
    /// 会话的访问方式 (SessionItem.accessway): 0 单独访问 and 1 共享访问 come from the visitor's
    /// side; an internal consult is a conversation between two agents, whose initiator and
    /// receiver hold the agents' ids.
    /// </summary>
    public enum EnumSessionAccessWay
    {
        internalconsult = 2,
    }
}
