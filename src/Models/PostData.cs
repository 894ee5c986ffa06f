namespace LandaTix.Code.Models
{
    /// <summary>
    /// 请求内容: a text and a count, posted as JSON {"content":...,"count":...}.
    /// </summary>
    public class PostData<TContent, TCount>
    {
        public TContent content { get; set; }
        public TCount count { get; set; }

        public PostData(TContent content, TCount count)
        {
            this.content = content;
            this.count = count;
        }
    }
}
