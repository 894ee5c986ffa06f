namespace LandaTix.Code.Common
{
    /// <summary>
    /// Field names of the JSON the bridge gives the page's callbacks (JSMain.SqlCommands.cs: {"Code":…,"Data":…}).
    /// </summary>
    public static class Dict
    {
        public static class Key
        {
            public const string Code = "Code";
        }
    }
}
