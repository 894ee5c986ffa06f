using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 文件消息体
    /// </summary>
    public class FileContentModel
    {
        /// <summary>
        /// 下载地址
        /// </summary>
	    public string url { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 保存的文件名
        /// </summary>
        public string savename { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public int length { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string FileBreviary { get; set; }
    }
}
