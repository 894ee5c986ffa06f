using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Models.Custom
{
    /// <summary>
    /// 工单导出: what the page hands workorderExport (JSMain.WorkOrderExport.cs).
    /// </summary>
    public class FWorkOrderExportAPIResult
    {
        public int ordercount { get; set; }
        public JArray orderlist { get; set; }
        public JArray messagelist { get; set; }
    }

    /// <summary>
    /// 工单详情导出: what the page hands workorderDetailExport (JSMain.WorkOrderExport.cs).
    /// </summary>
    public class FWorkOrderDetailsExportAPIResult
    {
        public int ordercount { get; set; }
        public JArray orderlist { get; set; }
    }
}
