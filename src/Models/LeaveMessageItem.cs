/*
 * Plain mutable data holder with no logic; unset strings stay null and createtime stays
 * DateTime.MinValue.
 */
using System;

namespace LandaTix.Code.Models
{
    public class LeaveMessageItem
    {
        public long id { get; set; }
        public string sessionid { get; set; }
        public DateTime createtime { get; set; }
        /// <summary>
        /// Bare int codes; nothing here restricts their values.
        /// </summary>
        public int contenttype { get; set; }
        public int msgtype { get; set; }
        public string content { get; set; }
        public int actkind { get; set; }
        public int operatorid { get; set; }
        public int groupid { get; set; }
    }
}
