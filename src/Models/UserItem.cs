namespace LandaTix.Code.Models
{
    /// <summary>
    /// 当前用户: fromid is the id its head image is opened under (applyOpen "/userhead/").
    /// </summary>
    public class UserItem
    {
        public string fromid { get; set; }
    }
}
