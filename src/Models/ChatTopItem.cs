/*
 * Records whether one visitor is pinned, when, and by which operator.
 */
using System;

namespace LandaTix.Code.Models
{
    public class ChatTopItem
    {
        public ChatTopItem()
        {
            // Uses local time, not UTC, and is set on construction.
            this.settime = DateTime.Now;
        }
        public string visitorid { get; set; } //游客编号
        public long istop { get; set; } //1置顶，0未
        public DateTime settime { get; set; } //置顶时间
        public int operatorid { get; set; } //操作人
    }
}
