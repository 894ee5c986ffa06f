/*
 * Records one page view with visitor, session and message ids, the page URL, title and referrer, a
 * sequence number and creation time.
 */
using System;

namespace LandaTix.Code.Models
{
    public class TrackItem
    {
        public long seqid { get; set; }

        public string msgid { get; set; }

        public string sessionid { get; set; }

        public string visitorid { get; set; }

        public DateTime createtime { get; set; }

        public string pagerefer { get; set; }

        public string pagetitle { get; set; }

        public string pageurl { get; set; }
    }
}
