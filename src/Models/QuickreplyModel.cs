/*
 * Defines quick-reply data carriers: ReplyContent bundles groups and entries as typed lists with
 * two update counters, DataImportReplay carries the same two sets as DataTables for import, and
 * FastreplyItem is a single entry.
 */
using System.Collections.Generic;
using System.Data;

namespace LandaTix.Code.Models
{
    //快捷回复实体
    public class ReplyContent
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add or enumerate at once.
        /// </summary>
        public List<FastreplyGroupItem> ReplyTypeList = new List<FastreplyGroupItem>();  //快捷回复分组
        public List<FastreplyItem> ReplyItemList = new List<FastreplyItem>();  //快捷回复条目
        public int ReplyUpdate { get; set; }
        public int ReplyTypeUpdate { get; set; }
    }
    /// <summary>
    /// 快捷回复导入实体
    /// </summary>
    public class DataImportReplay
    {
        /// <summary>
        /// Tables start with no columns or rows, so whatever fills them sets their schema.
        /// </summary>
        public DataTable ReplyTypeList = new DataTable();  //快捷回复分组
        public DataTable ReplyItemList = new DataTable();  //快捷回复条目
    }
    #region 快捷回复

    //快捷回复条目
    public class FastreplyItem
    {
        public int id { get; set; }                 //Id
        public int ownerid { get; set; }            //所有者Id
        public int groupid { get; set; }            //分组Id
        public string title { get; set; }           //条目名
        public int contenttype { get; set; }        //内容类型 1text 2富文本
        public string content { get; set; }         //条目内容
        /// <summary>
        /// Reads and writes the same backing value as content; JsonIgnore stops Json.NET from
        /// writing that text twice.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public string html { get { return content; } set { content = value; } }   //同 content
        public int seq { get; set; }                //排序
        public int istop { get; set; }              //置顶
        public Newtonsoft.Json.Linq.JObject jsondata { get; set; }   //发送设置（accessway）
        /// <summary>
        /// Unlike jsondata, this JSON is kept as a raw string and is not parsed.
        /// </summary>
        public string Floger { get; set; }          //渠道设置（JSON）
    }
    #endregion
}
