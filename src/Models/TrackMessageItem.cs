using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// One page a visitor viewed, tied to a conversation by sessionid and visitorid. Page fields
    /// are not checked and stay null unless set.
    /// </summary>
    public class TrackMessageItem
    {
        /// <summary>
        /// id
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 消息编号
        /// </summary>
        public string msgid { get; set; }

        /// <summary>
        /// 会话编号
        /// </summary>
        public string sessionid { get; set; }

        /// <summary>
        /// 游客编号
        /// </summary>
        public string visitorid { get; set; }
        /// <summary>
        /// createtime
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        ///  pagerefer
        /// </summary>
        public string pagerefer { get; set; }
        /// <summary>
        ///  pagetitle
        /// </summary>
        public string pagetitle { get; set; }
        /// <summary>
        ///  pageurl
        /// </summary>
        public string pageurl { get; set; }
    }
}
