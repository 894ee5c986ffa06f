using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 客户资料 (CRM): a visitor's customer record.
    /// </summary>
    public class CustomerItem
    {
        public string visitorid { get; set; }   //访客ID
        public int owneroid { get; set; }       //所属客服
        public int ownergid { get; set; }       //所属分组
        public int updateby { get; set; }       //更新人
        public DateTime updatetime { get; set; } //更新时间
    }
}
