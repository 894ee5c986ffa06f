namespace LandaTix.Code.Common
{
    /// <summary>
    /// 语言数组: hidden strings looked up by index (JSMain.QRLogin.cs). Not decoded: every entry reads
    /// as empty.
    /// </summary>
    public static class Defines
    {
        public static readonly HiddenArray arrLanguage = new HiddenArray();

        public sealed class HiddenArray
        {
            public string this[int id]
            {
                get { return string.Empty; }
            }
        }
    }
}
