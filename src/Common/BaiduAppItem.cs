/*
 * Holds an app id, secret key and integer count as plain settable properties.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace LandaTix.Code.Common
{
    public class BaiduAppItem
    {
        public string appid { get; set; }
        public string secretkey { get; set; }
        public int count { get; set; }
    }
}
