/*
 * A role's id, name and permission value; rolename is a read-only alias of name.
 */
namespace LandaTix.Code.Models
{
    /// <summary>
    /// 角色
    /// </summary>
    public class RoleItem
    {
        public int id { get; set; }
        public string name { get; set; }
        public string rolename { get { return name; } }
        public long permission { get; set; }
    }
}
