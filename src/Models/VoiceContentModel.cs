using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 语音消息体
    /// </summary>
    public class VoiceContentModel
    {
        /// <summary>
        /// 下载路径
        /// </summary>
	    public string url { get; set; }
        /// <summary>
        /// 播放长度
        /// </summary>
        public int playlength { get; set; }
        /// <summary>
        /// 文件长度
        /// </summary>
        public int length { get; set; }
    }
}
