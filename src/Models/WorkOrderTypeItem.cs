/*
 * Plain data record for a work order type: an id, a name, and pid, seq and op integers.
 */
namespace LandaTix.Code.Models
{
    public class WorkOrderTypeItem
    {

        public int id { get; set; }
        public string name { get; set; }

        public int pid { get; set; }
         
        public int seq { get; set; }
         
        public int op { get; set; }
    }
}
