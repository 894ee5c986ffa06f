/*
 * A notice that carries a visitor id and a string-keyed dictionary of objects under update.
 */
using System.Collections.Generic;

namespace LandaTix.Code.Models.Message.Notice
{
    public class CustomerUpdateMessage:NoticeMessage
    {
        public string visitorid { get; set; }
        public Dictionary<string, object> update { get; set; }
    }
}
