/*
 * Four plain data classes carry values through public get/set properties only. None of them has
 * logic, validation or links enforced between them, and the tag group and tag classes share
 * exactly the same four members.
 */
using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 客户标签组
    /// </summary>
    public class CustomerTagGroupItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
    }

    /// <summary>
    /// 客户标签
    /// </summary>
    public class CustomerTagItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
    }
    //客户自定义字段
    public class CustomerFieldItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int ftype { get; set; }
        /// <summary>
        /// fdata is a free string, and nothing here ties its content to ftype.
        /// </summary>
        public string fdata { get; set; }
        /// <summary>
        /// This DateTime member is the reason System is imported.
        /// </summary>
        public DateTime updatetime { get; set; }
    }
    public class DictionaryItem
    {
        public int id { get; set; }
        public int kind { get; set; }
        public string name { get; set; }
        public string op { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
    }
}
