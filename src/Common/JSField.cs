namespace LandaTix.Code.Common
{
    /// <summary>
    /// Field names of the JSON the page and the server exchange with the bridge.
    /// </summary>
    public static class JSField
    {
        public const string Code = "code";
        public const string Avatarurl = "avatarurl";
    }
}
