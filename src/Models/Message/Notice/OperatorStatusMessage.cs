/*
 * A flat notice payload for an operator. It holds an id and a status, then two parallel groups of
 * online flag, last login time, IP and location, one prefixed pc_ and one m_. It ends with chat,
 * sound, visitormax and voice settings.
 */
using System;

namespace LandaTix.Code.Models.Message.Notice
{
    public class OperatorStatusMessage:NoticeMessage
    {
        public int operatorid { get; set; }
        public int status { get; set; }
        public int pc_online { get; set; }
        public DateTime pc_lastlogintime { get; set; }
        public string pc_lastloginip { get; set; }
        public string pc_lastloginlocation { get; set; }
        public int m_devicetype { get; set; }
        public int m_online { get; set; }
        public DateTime m_lastlogintime { get; set; }
        public string m_lastloginip { get; set; }
        public string m_lastloginlocation { get; set; }
        public int chatstatus { get; set; }
        public int soundstatus { get; set; }
        public int visitormax { get; set; }
        public int voicepopup { get; set; }
        public int voicestatus { get; set; }
        public string voicephone { get; set; }
    }
}
