using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 自定义表情: 表情文件的 MD5 为 ID
    /// </summary>
    public class CustomFaceModel
    {
        public string ID { get; set; }
        public string ImgAddress { get; set; }
        public int Sender { get; set; }
        public DateTime AddTime { get; set; }
    }
}
