/*
 * Three plain data classes hold values through public properties with no behavior, and only
 * FunctionItem carries a date.
 */
using System;

namespace LandaTix.Code.Models
{
    //客户评价类型组
    public class EvaluateTypeGroupItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
    }
    //客户评价类型
    public class EvaluateTypeItem
    {
        /// <summary>
        /// Unlike the group class, this type has no pid member.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public int seq { get; set; }
    }
    //多功能列表
    public class FunctionItem
    {
        public int id { get; set; }
        public int kind { get; set; }
        public int sub { get; set; }
        public int maxnum { get; set; }
        public DateTime expireddate { get; set; } //过期时间
        public int state { get; set; }
    }
}
