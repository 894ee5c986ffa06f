using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 会话接口: runs the page's chat calls off the page's thread.
    /// </summary>
    public static class ChatAPI
    {
        /// <summary>
        /// 执行会话操作: in the background, a failure only logged.
        /// </summary>
        public static void MultipleChatExecute(Action action)
        {
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("会话操作异常:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 直接接入会话
        /// </summary>
        public static void DirectChat(string visitorid)
        {
            ChatAction.Post("direct", new { visitorid = visitorid, operatorid = Config.OperatorID });
        }

        /// <summary>
        /// 邀请会话
        /// </summary>
        public static void InviteChat(string visitorid)
        {
            ChatAction.Post("invite", new { visitorid = visitorid, operatorid = Config.OperatorID });
        }

        /// <summary>
        /// 快速邀请会话
        /// </summary>
        public static void FastInviteChat(string json)
        {
            ChatAction.Post("fastinvite", JObject.Parse(json));
        }

        /// <summary>
        /// 邀请评价
        /// </summary>
        public static void InvitationScore(string json)
        {
            ChatAction.Post("invitescore", JObject.Parse(json));
        }

        /// <summary>
        /// 评价会话
        /// </summary>
        public static void CustomerEvaluation(string json)
        {
            ChatAction.Post("evaluate", JObject.Parse(json));
        }
    }
}
