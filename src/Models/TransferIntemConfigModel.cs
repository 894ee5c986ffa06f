/*
 * Carries the parameters of a session transfer: visitorid, the opid and targetid ints, and a
 * remark string.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// 转接会话参数
    /// </summary>
    public class TransferIntemConfigModel
    {
        public string visitorid { get; set; }
        public int opid { get; set; }
        public int targetid { get; set; }
        public string remark { get; set; }
    }
}
