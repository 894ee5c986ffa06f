/*
 * Pairs a key with arbitrary data and an expiry time.
 */
using System;

namespace LandaTix.Code.Models
{
    public class TempCacheModel
    {
        public TempCacheModel()
        {
            // DateTime.MaxValue is the default, so an entry never expires unless expiretime is
            // set.
            expiretime = DateTime.MaxValue;
        }

        public string key { get; set; }

        public DateTime expiretime { get; set; }

        public Object data { get; set; }
    }
}
