/*
 * A notice that pairs an integer id with a string-keyed dictionary of objects under update.
 */
using System.Collections.Generic;

namespace LandaTix.Code.Models.Message.Notice
{
    public class OperatorUpdateMessage:NoticeMessage
    {
        public int id { get; set; }
        public Dictionary<string, object> update { get; set; }
    }
}
