namespace LandaTix.Code.Models
{
    /// <summary>
    /// Where a chat is opened from; FMain.OpenChat hands it to the page's openchat.
    /// </summary>
    public class OEXTPosition
    {
    }
}
