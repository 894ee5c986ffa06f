/*
 * Bundles session lists, unread summaries, the current session and messages into one object;
 * IsEmpty reports when every part is absent.
 */
using System.Collections.Generic;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models
{
    public class SynchPageData
    {
        public SynchPageData()
        {
        }

        public List<SessionItem> Sessions { get; set; }

        public List<UnreadMessage> Unreads { get; set; }

        public SessionItem CurrentSession { get; set; }

        public List<MessageItem> Messages { get; set; }

        public bool IsEmpty
        {
            get
            {
                // A list counts as empty whether it is null or has zero items, and CurrentSession
                // must also be null.
                return (Sessions == null || Sessions.Count == 0) &&
                    (Unreads == null || Unreads.Count == 0) &&
                    CurrentSession == null && (Messages == null || Messages.Count == 0);
            }
        }
    }
}
