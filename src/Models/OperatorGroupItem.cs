/*
 * An operator group as an id and display-name pair.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// 客服分组
    /// </summary>
    public class OperatorGroupItem
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
