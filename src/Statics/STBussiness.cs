using System;
using System.Collections.Generic;
using LandaTix.Code.Common;
using LandaTix.Code.HTMLGUI;
using LandaTix.Code.Models;
using Newtonsoft.Json;

namespace LandaTix.Code
{
    /// <summary>
    /// 会话业务
    /// </summary>
    public class STBussiness
    {
        public static readonly STBussiness Instance = new STBussiness();

        /// <summary>
        /// 置顶/取消置顶: a nonzero istop is the pin time (JS milliseconds); each call toggles it,
        /// in the session cache and in ChatTopCacheManager (which keeps it in ChatTopData), and
        /// the page gets the session.
        /// </summary>
        public void DoUpTop(dynamic obj)
        {
            try
            {
                string visitorid = (string)obj.visitorid;
                SessionItem sessionItem = SessionCacheManager.GetSessionItem(visitorid);
                if (sessionItem == null)
                {
                    return;
                }
                long istop = sessionItem.istop != 0 ? 0 : CheckData.GetTimeStamp(DateTime.Now);
                if (istop == 0)
                {
                    ChatTopCacheManager.CancelChatTop(visitorid);
                }
                else
                {
                    ChatTopCacheManager.SetChatTop(visitorid, istop, Config.OperatorID);
                }
                SessionCacheManager.UpdateSessionItem(visitorid, new Dictionary<string, object> { { "istop", istop } });
                ChatAction.MainForm?.ExecuteJavascript(MessageJsHelper.CreateUpdateSessionItem(JsonConvert.SerializeObject(SessionCacheManager.GetSessionItem(visitorid), Formatting.None, Consts.DateTimeConverter)));
            }
            catch (Exception ex)
            {
                LogHelper.Log("置顶失败:" + ex.ToString());
            }
        }
    }
}
