/*
 * Holds one operator account as a plain set of readable and writable properties: identity, login
 * and display names, admin flag, group and role ids, reception limit, contact and location
 * details, and a sort key, with no logic or validation of its own.
 */
using System;

namespace LandaTix.Code.Models
{
    // 座席数据模型
    public class OperatorInfo
    {
        public int id { get; set; }
        public string jobnum { get; set; }                       //用户工号
        /// <summary>
        /// Kept as an int rather than a bool, so any integer can be stored and nothing here limits
        /// it to two values.
        /// </summary>
        public int isadmin { get; set; }                         //--是不是管理员
        public string operatorname { get; set; }                 //登录名
        public string friendlyname { get; set; }                 //显示昵称
        public string signature { get; set; }
        public DateTime createtime { get; set; }                 //--创建时间
        public int groupid { get; set; }                         //--组ID
        public int roleid { get; set; }                          //--角色
        /// <summary>
        /// No bound is enforced here, so zero or negative values are stored as given.
        /// </summary>
        public int maxreception { get; set; }                    //--最大接待数
        public string avatar { get; set; }                       //头像
        public int sex { get; set; }                             //性别
        public string mobile { get; set; }
        public string tel { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string weixin { get; set; }
        public string qq { get; set; }
        public string postcode { get; set; }
        public int age { get; set; }
        public string country { get; set; }                      //国家
        public string province { get; set; }                     //省份
        public string city { get; set; }                         //城市
        public string wxqrcode { get; set; }                     //微信二维码
        /// <summary>
        /// Only carries the sort position; ordering happens wherever the records are sorted.
        /// </summary>
        public int seq { get; set; }                             //排序
    }
}
