namespace LandaTix.Code.Models
{
    /// <summary>
    /// 角色
    /// </summary>
    public class RoleItem
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
