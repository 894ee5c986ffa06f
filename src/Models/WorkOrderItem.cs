/*
 * Plain data record for a work order, with no logic or validation. It carries ids, text fields,
 * assignment, owner and handler ids, dates, and integer flags.
 */
using System;

namespace LandaTix.Code.Models
{
    public class WorkOrderItem
    {

        public int id { get; set; }
        public string wonum { get; set; }
        public int accessway { get; set; }
        public string visitorid { get; set; }
        public int typeid { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public int contenttype { get; set; }
        public int assigngid { get; set; }
        public int assignoid { get; set; }
        public int owneroid { get; set; }
        public int ownergid { get; set; }
        /// <summary>
        /// Unlike the single int ids above, these are strings, and nothing here enforces their
        /// format.
        /// </summary>
        public string ccoids { get; set; }
        public string ccgids { get; set; }
        public int level { get; set; }
        /// <summary>
        /// As a non-nullable DateTime, this defaults to DateTime.MinValue when never assigned;
        /// createtime and handletime behave the same.
        /// </summary>
        public DateTime deadline { get; set; }
        public int hide { get; set; }
        public string attachment { get; set; }
        public DateTime createtime { get; set; }
        public DateTime handletime { get; set; }
        public int handleroid { get; set; }
        public int handlergid { get; set; }
        public int state { get; set; } 
        public int reminder { get; set; }
        public string followids { get; set; }
    }
}
