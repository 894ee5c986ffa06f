/*
 * Common base holding a numeric code and error text, inherited by result types.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// 通用类
    /// </summary>
    public class BaseModel
    {
        public int code { get; set; }
        public string error { get; set; }
    }
}
