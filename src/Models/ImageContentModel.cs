namespace LandaTix.Code.Models
{
    /// <summary>
    /// Image sent in chat. Nothing here checks the values; the numeric fields stay 0 unless set.
    /// </summary>
    public class ImageContentModel
    {
        /// <summary>
        /// 图片路径（外网）
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string thumburl { get; set; }
        /// <summary>
        /// 图片大小
        /// </summary>
        public int length { get; set; }
        /// <summary>
        /// 图片宽
        /// </summary>
        public int width { get; set; }
        /// <summary>
        /// 图片高
        /// </summary>
        public int height { get; set; }
        /// <summary>
        /// 图片名称
        /// </summary>
        public string ImgName { get; set; }
    }
}
