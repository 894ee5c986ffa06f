/*
 * Plain mutable record with no logic or validation; it carries sessionid, operatorid and groupid
 * with the same types as LeaveMessageItem.
 */
using System;

namespace LandaTix.Code.Models
{
    public class LeaveSessionItem
    {
        public long id { get; set; }
        public string sessionid { get; set; }
        public string visitorid { get; set; }
        public DateTime createtime { get; set; }
        /// <summary>
        /// accessway and status are bare ints with no range check.
        /// </summary>
        public int accessway { get; set; }
	    public string nickname { get; set; }
	    public string remark { get; set; }
	    public string appid { get; set; }
	    public int status { get; set; }
	    public int updateby { get; set; }
	    public DateTime updatetime { get; set; }
	    public int operatorid { get; set; }
	    public int groupid { get; set; }
	    public string lastmsg { get; set; }
        public DateTime lastmsgtime { get; set; }
    }
}
