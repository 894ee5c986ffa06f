/*
 * Name/value parameter record with op, kind, seq and a language string lng that the constructor
 * fills with a default.
 */
namespace LandaTix.Code.Models
{
    public class ParamItem
    {
        public string paramname { get; set; }
        public string paramvalue { get; set; }
        public string op { get; set; }
        public int kind { get; set; }
        public string lng { get; set; }
        public int seq { get; set; }

        public ParamItem()
        {
            // lng starts as the enum member name from EnumLng.none.ToString(), so it is not null
            // until a caller overwrites it.
            lng = Enums.EnumLng.none.ToString();
        }
    }
}
