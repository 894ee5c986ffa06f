using System.Collections.Generic;

namespace LandaTix.Code.Models.Message.General
{
    /// <summary>
    /// 会话更新报文
    /// </summary>
    public class SessionUpdateMessage : GeneralMessage
    {
        /// <summary>
        /// 会话更新
        /// </summary>
        public Dictionary<string, object> update { get; set; } = null;
        /// <summary>
        /// 构造方法
        /// </summary>
        public SessionUpdateMessage()
        {
            
        }
    }
}
