namespace LandaTix.Code.Models
{
    /// <summary>
    /// 错误信息: what the login page's showError receives.
    /// </summary>
    public class ErrorCodeItem
    {
        public string code { get; set; }
        public string tip { get; set; }
        public string description { get; set; }
    }
}
