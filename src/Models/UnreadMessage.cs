/*
 * Summarises one visitor's unread messages as a count, the latest message text and its time, and
 * msgtype.
 */
using System;

namespace LandaTix.Code.Models
{
    public class UnreadMessage
    {
        public string lastmsg { get; set; }

        public DateTime lastmsgtime { get; set; }

        public int unread { get; set; }

        public string visitorid { get; set; }

        public int msgtype { get; set; }


    }
}
