namespace LandaTix.Code.Client
{
    /// <summary>
    /// Cache keys (string.Format patterns) of the temporary cache.
    /// </summary>
    public static class GlobalData
    {
        public const string CACHEKEY_HISTORYSESSION_LIST = "historysession_list_{0}";
        public const string CACHEKEY_HISTORYSESSION = "historysession_{0}_{1}";
    }
}
