/*
 * A token record that fills in its own random GUID token, creation time and default expires_in
 * when constructed.
 */
using System;

namespace LandaTix.Code.Models
{
    public class TokenItem
    {
        public TokenItem()
        {
            token = Guid.NewGuid().ToString("");
            // Local time from DateTime.Now, not UTC.
            createtime = DateTime.Now;
            expires_in = 7200000;
        }

        public int kind { get; set; }

        public string token { get; set; }

        public DateTime createtime { get; set; }

        public long expires_in { get; set; }
    }
}
