/*
 * Settable data record for a fast-reply group with id, name, pid, seq, op and istop fields; sortId
 * is a second name for seq, so both read and write one stored value.
 */
namespace LandaTix.Code.Models
{
    public class FastreplyGroupItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int pid { get; set; }
        public int seq { get; set; }
        /// <summary>
        /// Setting sortId changes seq; JsonIgnore keeps it out of Newtonsoft.Json output, so only
        /// seq is written.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public int sortId { get { return seq; } set { seq = value; } }          //同 seq
        public string op { get; set; }
        public int istop { get; set; }
    }
}
