using LandaTix.Code.Enums;

namespace LandaTix.Code.General
{
    /// <summary>
    /// 回调页面的结果: the server's code, and what the reply carries.
    /// </summary>
    public class Result
    {
        public Result(EnumErrorCode code)
        {
            this.code = (int)code;
        }

        public int code { get; set; }

        public object data { get; set; }

        public string url { get; set; }
    }
}
