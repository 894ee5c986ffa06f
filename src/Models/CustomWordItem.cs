/*
 * Data record for a named custom word set: an integer id, a name, an entry count and entry info
 * string, plus creation time, an updater id and update time; it has no logic of its own.
 */
using System;

namespace LandaTix.Code.Models
{
    public class CustomWordItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public int entriesnum { get; set; }
        public string entriesinfo { get; set; }
        public DateTime createtime { get; set; }
        public int updateby { get; set; }
        public DateTime updatetime { get; set; }
    }
}
