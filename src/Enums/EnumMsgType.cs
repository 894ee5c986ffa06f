/*
 * Numeric codes naming each kind of message or event in a chat session, from visitor and operator
 * messages to status changes, invitations, transfers and counters. Since values are stored or sent
 * as numbers, a name can change freely but a number must not.
 */
namespace LandaTix.Code.Enums
{
    /// <summary>
    /// Values run 0 to 67 with no gaps; new kinds go at the end so existing numbers keep their
    /// meaning.
    /// </summary>
    public enum EnumMsgType
    {

        /// <summary>
        /// unknown is 0, so an unset field or a number that was never assigned a kind both read as
        /// unknown.
        /// </summary>
        unknown = 0,
        prologue = 1,
        visitormsg = 2,
        operatormsg = 3,
        trackmsg = 4,
        platformmsg = 5,
        operatorstatus = 6,
        visitorstatus = 7,
        newsession = 8,
        sessionupdate = 9,
        operatorinvitechat = 10,
        operatortransferchat = 11,
        visitorrefuseinvite = 12,
        collectmsg = 13,
        operatordirectchat = 14,
        operatorcancelinvite = 15,
        scoremsg = 16,
        autoreply = 17,
        robotmsg = 18,
        keywordmsg = 19,
        /// <summary>
        /// The four inputting codes pair start and end for each side: 20 and 22 for the visitor, 21
        /// and 23 for the operator.
        /// </summary>
        visitorinputting = 20,
        operatorinputting = 21,
        visitorinputend = 22,
        operatorinputend = 23,
        undomsg = 24, //撤回消息
        operatoracceptchat = 25,
        operatorclosechat = 26,
        operatorrefusechat = 27,
        systemclosechat = 28,
        operatorinvitescore = 29,
        visitorrequestchat = 30,
        visitoracceptinvite = 31,
        chatautoback = 32,
        /// <summary>
        /// Codes 33 to 38 share the mp prefix and sit together in one block.
        /// </summary>
        mpsubscribe = 33,
        mpunsubscribe = 34,
        mpscan = 35,
        mpapptrack = 36,
        mpscanposter = 37,
        mpminiscan = 38,
        visitorendchat = 39,
        transferout = 40,
        menuclick = 41,
        phonecall = 42,
        chatexplain = 43,
        operatorupdate = 44,
        /// <summary>
        /// Codes 45 to 49 and 51 share the applet prefix; 50 sits between them.
        /// </summary>
        appletlookcard = 45,
        appletsavecard = 46,//小程序保存名片
        appletcopyweixin = 47,//小程序复制微信
        appletcallphone = 48,//小程序去拨打电话
        appletcallback = 49, //小程序回拨功能
        evaluatemsg = 50,  //评价消息
        applettapprologueimg = 51, //小程序点击引导图
        visitorclosewin = 52,
        customerupdate = 53,
        blacklist = 54,
        wechatLocation=55,
        invitecolleague=56,
        transferin=57,
        offlineclosechat=58,
        delaytransferchat=59,
        robottransfermsg=60,
        sensitivewordmsg=61,
        quotausedup=62,
        /// <summary>
        /// Codes 62 to 67 carry counts or limits rather than chat text, such as quota use and
        /// unread or untreated totals.
        /// </summary>
        unreadnoti=63,
        untreatedlm=64,
        untreatedwo = 65,
        visitorenterwin = 66,
        unreadsession = 67, //未读会话数量（客户端按会话缓存计数）
    }
}
