namespace LandaTix.Properties
{
    /// <summary>
    /// Names of the headers that carry the login (account, session, operator) on authenticated
    /// requests.
    /// </summary>
    public static class RequestParams
    {
        public const string AccountID = "AccountID";
        public const string SID = "SID";
        public const string OperatorID = "OperatorID";
    }
}
