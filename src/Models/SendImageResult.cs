/*
 * Image-send result that adds imageurl and thumburl strings to the inherited code and error.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// 发送图片响应
    /// </summary>
    public class SendImageResult : BaseModel
    {
        public string imageurl { get; set; }
        public string thumburl { get; set; }
    }
}
