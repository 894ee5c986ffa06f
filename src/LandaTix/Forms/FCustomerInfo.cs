using LandaTix.Code;
using LandaTix.Code.Models;

namespace LandaTix.Forms
{
    /// <summary>
    /// 客户信息: a visitor of the session list, as the leave-message calls read it.
    /// </summary>
    public class FCustomerInfo
    {
        /// <summary>
        /// 访客 (t 0: a visitor of a chat in the session cache)
        /// </summary>
        public class UserInfo
        {
            public string visitorid;
            public int t;
        }

        public UserInfo ui;
        public string SessionId;
        private readonly SessionItem session;

        public FCustomerInfo(SessionItem session)
        {
            this.session = session;
            ui = new UserInfo { visitorid = session.visitorid, t = 0 };
            SessionId = session.sessionid;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string GetRemarks(int index)
        {
            return session.remark;
        }

        /// <summary>
        /// 载入访客消息: the visitor's past messages from the server into the cache.
        /// </summary>
        public void MYvisitormessage()
        {
            SynchCommonData.SynchHistoryMessages(session.visitorid);
        }
    }
}
