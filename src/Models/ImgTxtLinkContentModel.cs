using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// Link card message body. Every field is a plain string with no checks and stays null unless
    /// set.
    /// </summary>
    public class ImgTxtLinkContentModel
    {
        /// <summary>
        /// 连接
        /// </summary>
        public string linkurl { get; set; }
        /// <summary>
        /// 图片连接
        /// </summary>
        public string imgurl { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 第一条图文(大图)
        /// </summary>
        public ImgTxtLinkItem img1 { get; set; }
        /// <summary>
        /// 第二条图文
        /// </summary>
        public ImgTxtLinkItem imgs { get; set; }

        /// <summary>
        /// 最近图文链接的记录ID (Chat_RecentlyImgTxtLink); its columns are read into img1 and imgs
        /// </summary>
        public int ID { get; set; }
        public string img1URL { set { (img1 = img1 ?? new ImgTxtLinkItem()).url = value; } }
        public string img1Title { set { (img1 = img1 ?? new ImgTxtLinkItem()).title = value; } }
        public string img1Link { set { (img1 = img1 ?? new ImgTxtLinkItem()).link = value; } }
        public string img2URL { set { (imgs = imgs ?? new ImgTxtLinkItem()).url = value; } }
        public string img2Title { set { (imgs = imgs ?? new ImgTxtLinkItem()).title = value; } }
        public string img2Link { set { (imgs = imgs ?? new ImgTxtLinkItem()).link = value; } }
    }

    /// <summary>
    /// 图文链接中的一条: 图片地址、标题、链接
    /// </summary>
    public class ImgTxtLinkItem
    {
        public string url { get; set; }
        public string title { get; set; }
        public string link { get; set; }
    }
}
