namespace LandaTix.Code.Common
{
    /// <summary>
    /// A message box's title and text, as the page's messageBox reads them.
    /// </summary>
    public class MessageBoxContent<TTitle, TContent>
    {
        public TTitle title { get; set; }
        public TContent content { get; set; }

        public MessageBoxContent(TTitle title, TContent content)
        {
            this.title = title;
            this.content = content;
        }
    }
}
