/*
 * Plain mutable record with no logic; logintime defaults to DateTime.MinValue when unset.
 */
using System;

namespace LandaTix.Code.Models
{
    public class LocalLoginItem
    {
        public int accountid { get; set; }
        public int operatorid { get; set; }
        public string name { get; set; }
        public string avatar { get; set; }
        public string password { get; set; }
        public int status { get; set; }
        public DateTime logintime { get; set; }
        /// <summary>
        /// Stored as ints, not bool, so any integer is accepted.
        /// </summary>
        public int remberpwd { get; set; }
        public int autologin { get; set; }
    }
}
