namespace LandaTix.Code.HttpPackage
{
    /// <summary>
    /// 网页路径: the path of the account's web pages (meaccount, qrcode, invite, weapp …) under
    /// Settings.Default.MiURL_2; applyOpen appends the page's route to it.
    /// </summary>
    public static class HttpURL
    {
        public const string AbsoluteUri = "/h5";
    }
}
