/*
 * Holds one visitor session as a flat record of public auto-properties. Visitor profile, WeChat
 * binding, device and page data, contact details, live chat state and CRM token values all sit
 * side by side on one object. No constructor, validation or behaviour is defined, so callers fill
 * and read the values directly.
 */
using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// Every member is a settable auto-property with no initializer. A new instance starts with
    /// ints at 0, strings at null and DateTime values at DateTime.MinValue until a caller assigns
    /// them.
    /// </summary>
    public class SessionItem
    {
        /// <summary>
        /// Identifiers are kept as strings, and nothing here checks that they are present or
        /// unique.
        /// </summary>
        public string visitorid { get; set; }
        public string sessionid { get; set; }
        public string nickname { get; set; }
        public string remark { get; set; }
        public string avatar { get; set; }
        /// <summary>
        /// The avatar and the WeChat avatar are independent strings, and nothing here keeps them in
        /// step.
        /// </summary>
        public string headimgurl { get; set; }   // 微信头像
        public int sex { get; set; }
        public int age { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        /// <summary>
        /// The coordinate is stored as text, so any numeric parsing is left to whoever reads it.
        /// </summary>
        public string lng { get; set; }
        /// <summary>
        /// Several tag IDs share one string, and this class does not enforce their format or
        /// separator.
        /// </summary>
        public string tagids { get; set; }
        /// <summary>
        /// The DateTime values carry no time zone information of their own, and an unset one reads
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime createtime { get; set; }
        public DateTime firstvisittime { get; set; }
        public DateTime lastvisittime { get; set; }
        public int visittimes { get; set; }
        public int lastchatoid { get; set; }
        public int lastchatgid { get; set; }
        public int owneroid { get; set; }
        public int ownergid { get; set; }
        /// <summary>
        /// Any int is accepted here, so the 0 or 1 meaning holds only if the code that sets it
        /// keeps it.
        /// </summary>
        public int isblack { get; set; }   // 0或1   0正常 1黑名单
        public string appid { get; set; }   // 多应用共享资源 必须加上相应的appid区分
        public string openid { get; set; }   // 创建方式选择 设定openid
        public string unionid { get; set; }   // 联合id与openid具有对应关系 一般无需考虑
        /// <summary>
        /// These coded fields are plain ints rather than enums, so an unlisted value passes through
        /// unchecked.
        /// </summary>
        public int apptype { get; set; }   // 1用户自己微信公众号；2云客服微信公众号，3无绑定微信公共号
        public int appkind { get; set; }   // 1普通微信用户 2正式服务号用户 3个人订阅号用户 4企业订阅号用户
        public string appname { get; set; }   // 绑定微信公共号名称
        public int subscribe { get; set; }   // 1关注微信公众号 0未关注
        public int follow { get; set; }   // 0未关注自己微信公众号；1已关注自己微信公众号
        public DateTime subscribe_time { get; set; }   // 关注时间 这个时间是微信关注时间
        public int subscribe_mode { get; set; }   // 用户从哪种渠道关注的公众号：0后台自己点击关注；1直接扫码关注
        public string scene_str { get; set; }   // 扫码场景参数
        public int accessway { get; set; }   // 用户访问方式：0单独访问；1共享访问，复制粘贴链接进行访问
        public int receivecptid { get; set; }   // 用户最近一次访问你的网站SID
        public int chatdevice { get; set; }   // 聊天端类型 0网页聊天 1APP聊天 2微信聊天 3 QQ聊天
        public int source { get; set; }   // 访客来源渠道（快捷回复按渠道决定可发的内容类型）
        public DateTime chatstarttime { get; set; }   // 用户发起会话时间
        public int visitpages { get; set; }   // 访问页面数量
        public string os { get; set; }   // 操作系统
        public string resolution { get; set; }   // 屏幕分辨率
        public string screenbitdepth { get; set; }   // 屏幕颜色
        public string timezone { get; set; }   // 访客时区
        public string browser { get; set; }   // 浏览器
        public string useragent { get; set; }   // user-agent
        public string ip { get; set; }   // 访客IP
        public string iplocation { get; set; }   // 识别到的IP地址
        public string ipexplain { get; set; }   // 客户IP地域解析，归属地＋运营商
        public int invitetimes { get; set; }   // 主动对话访客多少次，每次对话会增加1次
        public int refusetimes { get; set; }   // 访客拒绝主动对话的次数
        public int initiator { get; set; }   // 会话主动发起方（0客服异常 1访客 2客服）
        public int receiver { get; set; }   // 会话主动接方（0客服异常 1访客 2客服）
        public string sitename { get; set; }   // 网站名称
        public string pageurl { get; set; }   // 当前网址
        public string pagetitle { get; set; }   // 网页标题
        public string pagerefer { get; set; }   // 跳转页面网址
        public string chatpage { get; set; }   // 当时聊天时候的页面
        public string chatpagetitle { get; set; }   // 当时聊天时候的页面标题
        public string geographic {get;set;}
        public int vcount { get; set; }   // 用户对话对方发送的消息数量
        public int ocount { get; set; }   // 用户发送的消息数量
        /// <summary>
        /// With no initializer this starts at 0, not -1, so an unrated session reads as -1 only if
        /// that value is assigned explicitly.
        /// </summary>
        public int evaluateid { get; set; }   // 本次会话的评价。未评价为-1
        public string evaluateremark { get; set; }   // 对本次会话的评价
        public string stagids { get; set; }   // 访客阶段标签
        public string chatoperatorids { get; set; }   // 当时聊天客服OID集
        public string inviteoperatorids { get; set; }   // 当时邀请客服OID集
        public string xst { get; set; }   // 无痕登录标志
        public int scene { get; set; }   // 想定场景ID
        public string ipv6 { get; set; }   // IPv6版本的用户公网IP地址
        public string winfoid { get; set; }   // 客户端唯一设备ID
        public int awake { get; set; }   // 网页爆窗唤醒标志：0未唤醒 1已唤醒
        public string ctag { get; set; }   // 条件标签集
        public string tel { get; set; }   // 联系电话
        public string qq { get; set; }   // QQ
        public string weixin { get; set; }   // 微信
        public string weibo { get; set; }   // 微博
        public string address { get; set; }   // 通信地址
        public string email { get; set; }   // 邮箱地址
        public string contact { get; set; }   // 备用联系方式
        public int status { get; set; }   // 同步微信粉丝数据状态标记
        public int invited { get; set; }   // 是否被客服邀请过

        /// <summary>
        /// The fields from here through waitreply track the running conversation rather than the
        /// visitor profile.
        /// </summary>
        public int currentoperatorid { get; set; }   // [内置]当前值机客服的OID
        public int currentoperatorgid { get; set; }   // [内置]当前值机客服的GID
        public int remaincount { get; set; }   // [内置]当前会话中客服发言次数
        public string lastmsg { get; set; }   // [内置]最后一条消息记录
        public DateTime lastmsgtime { get; set; }   // [内置]最后一条消息记录的时间
        public DateTime lastreceivemsgtime { get; set; }   // [内置]最后一条来自访客消息记录的时间
        /// <summary>
        /// lastsendmsgtime and lastaccesstime read as DateTime.MinValue until they are set.
        /// </summary>
        public DateTime lastsendmsgtime { get; set; }
        public DateTime lastaccesstime { get; set; }
        /// <summary>
        /// Like the other coded fields, only the documented values 0 to 3 carry meaning, and
        /// nothing enforces them.
        /// </summary>
        public int waitreply { get; set; }   // [内置]消息类型：0无消息 1用户未回复 2客服未回复 3双方已回复
        public int unread { get; set; }   // [自定义]当前消息本地未读数量
        /// <summary>
        /// This is declared as a long even though only 0 or 1 is meant, so code that reads it must
        /// use a long.
        /// </summary>
        public long istop { get; set; }   // [自定义]置顶 0或1
        public int linetypeid { get; set; }   // 接入线路类型（会话评价信息）
        public int oido { get; set; }   // 会话在线时值机客服的OID (ChangeState)
        /// <summary>
        /// This holds alongside the operator OID above, but nothing here keeps the two consistent.
        /// </summary>
        public int state { get; set; }   // 会话状态 0离线 1在线 (ChangeState)

        // CRM令牌 (JS_GetToken)
        public string CheckCode { get; set; }
        /// <summary>
        /// The CRM token values, CheckCode included, are all plain strings, so any parsing of
        /// TimeStamp into a time is left to the caller.
        /// </summary>
        public string CompanyName { get; set; }
        public string EmpID { get; set; }
        public string EmpName { get; set; }
        public string EmpType { get; set; }
        public string MiChatUserName { get; set; }
        public string MiChatPasswordOriginal { get; set; }
        public string OrgName { get; set; }
        public string TimeKey { get; set; }
        public string TimeStamp { get; set; }

    }
}
