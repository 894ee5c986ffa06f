/*
 * Holds one visitor's customer record as the server sends it. The using brings in DateTime for the
 * two time stamps.
 */
using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 客户资料 (CRM): a visitor's customer record.
    /// </summary>
    public class CustomerItem
    {
        public string visitorid { get; set; }   //访客ID
        /// <summary>
        /// The owner and group ids are plain ints, so when a reply omits one of them it
        /// deserializes to 0.
        /// </summary>
        public int owneroid { get; set; }       //所属客服
        public int ownergid { get; set; }       //所属分组
        public int updateby { get; set; }       //更新人
        public DateTime updatetime { get; set; } //更新时间
        public string name { get; set; }        //客户名称
        public int accessway { get; set; }      //访问方式
        public string appid { get; set; }       //公众号appid
        public string appname { get; set; }     //公众号名称
        public string nickname { get; set; }    //昵称
        public string openid { get; set; }      //openid
        public DateTime createtime { get; set; } //创建时间
        public string headimgurl { get; set; }  //头像
        public int sex { get; set; }            //性别
        public int operatorid { get; set; }     //操作员ID
        public int groupid { get; set; }        //分组ID
        public int creatorid { get; set; }      //创建人
    }
}
