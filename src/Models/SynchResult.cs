/*
 * Carries session and message lists together with the string fields ticks, sticks and mticks and
 * the long jticks.
 */
using System.Collections.Generic;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models
{
    public class SynchResult
    {
        public SynchResult()
        {

        }

        public string ticks;
        public string sticks;
        public List<SessionItem> sessions;
        public string mticks;
        public List<MessageItem> msgs;
        public long jticks;

        public bool NoData
        {
            get
            {
                // Only the two lists are checked; a result that sets ticks fields but no sessions
                // or msgs still reports NoData.
                return
                    (sessions == null || sessions.Count == 0)
                    &&
                    (msgs == null || msgs.Count == 0);
            }
        }
    }
}
