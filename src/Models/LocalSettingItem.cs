/*
 * Plain mutable name-value record with no logic; both strings default to null.
 */
namespace LandaTix.Code.Models
{
    public class LocalSettingItem
    {
        public long id { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public int op { get; set; }
    }
}
