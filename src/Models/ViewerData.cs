/*
 * Holds a list of viewer items alongside an integer index, without logic.
 */
using System.Collections.Generic;

namespace LandaTix.Code.Models
{
    public class ViewerData
    {
        public List<ViewerItem> items { get; set; }
        public int index { get; set; }
    }
}
