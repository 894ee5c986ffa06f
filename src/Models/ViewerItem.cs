/*
 * Plain data holder: an integer kind plus url and thumburl strings.
 */
namespace LandaTix.Code.Models
{
    public class ViewerItem
    { 
        public int kind { get; set; }
        public string url { get; set; }
        public string thumburl { get; set; }
    }
}
