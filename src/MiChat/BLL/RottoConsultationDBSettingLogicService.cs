using System;
using LandaTix.Code.Common;
using LandaTix.Manager;
using MiChat.Model.API;
using Newtonsoft.Json.Linq;

namespace MiChat.BLL
{
    /// <summary>
    /// 机器人智能设置: read from and saved to the server's robot API.
    /// </summary>
    public class RottoConsultationDBSettingLogicService
    {
        /// <summary>
        /// 智能设置: null when the server cannot give them.
        /// </summary>
        public DBSessionAPI GetIntelligentInfo()
        {
            try
            {
                return RobotRequest.Post("GetIntelligentSettings", null).ToObject<DBSessionAPI>();
            }
            catch (Exception ex)
            {
                LogHelper.Log("RottoConsultationDBSettingLogicService -> GetIntelligentInfo 報錯： " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 保存智能设置: the page's [{name, value}] list; false when it is not such a list or the
        /// server refuses it.
        /// </summary>
        public bool SaveSettings(string jsarray)
        {
            try
            {
                RobotRequest.Post("SaveIntelligentSettings", JArray.Parse(jsarray));
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("RottoConsultationDBSettingLogicService -> SaveSettings 報錯： " + ex.ToString());
                return false;
            }
        }
    }
}
