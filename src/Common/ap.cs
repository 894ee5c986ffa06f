namespace LandaTix.Code.Common
{
    /// <summary>
    /// A message box's title and text, as the page's messageBox reads them.
    /// </summary>
    public class ap<TTitle, TContent>
    {
        public TTitle title { get; set; }
        public TContent content { get; set; }

        public ap(TTitle title, TContent content)
        {
            this.title = title;
            this.content = content;
        }
    }
}
