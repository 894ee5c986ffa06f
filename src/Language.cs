namespace LandaTix.Code
{
    /// <summary>
    /// Field names of the server's JSON replies (JSMain.19.cs).
    /// </summary>
    public static class Language
    {
        public const string StrCode = "code";
        public const string StrData = "data";
    }
}
