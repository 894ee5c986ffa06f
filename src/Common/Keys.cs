namespace LandaTix.Code.Helper
{
    /// <summary>
    /// Cache keys (string.Format patterns) of the temporary cache.
    /// </summary>
    public static class Keys
    {
        public const string WorkOrder_Visitor_History = "workorder_visitor_history_{0}";
    }
}
