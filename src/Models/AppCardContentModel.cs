using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// app卡片信息
    /// </summary>
    public class AppCardContentModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 页面路径
        /// </summary>
        public string pagepath { get; set; }
        /// <summary>
        /// 缩略图Id
        /// </summary>
        public string thumb_media_id { get; set; }
        /// <summary>
        /// 小程序同源域名下的图片
        /// </summary>
        public string imgurl { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string filename { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 应用Id
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 卡片所属会话Id
        /// </summary>
        public string SessionID { get; set; }
        /// <summary>
        /// 卡片所属会话类型
        /// </summary>
        public int SessionType { get; set; }
    }
}
