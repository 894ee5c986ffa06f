namespace LandaTix.Code
{
  public partial class Consts
  {
    /// <summary>
    /// Keys of the video download (JSMain.DownloadVideo.cs): the page's video name, and the result code in the
    /// server's check reply.
    /// </summary>
    public const string Video = "video";
    public const string Value = "value";
  }
}
