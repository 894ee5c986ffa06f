namespace LandaTix.Code.Models
{
    /// <summary>
    /// 设置项参数: one value of a settings request, sent as {"code": value}.
    /// </summary>
    public class bc<T>
    {
        public T code { get; set; }

        public bc(T code)
        {
            this.code = code;
        }
    }
}
