namespace MiChat.Model.API
{
    /// <summary>
    /// 接口结果: whether the server accepted the request, and what it gave back.
    /// </summary>
    public class APIResult<T>
    {
        public bool isSuccess { get; set; }

        public T data { get; set; }
    }
}
