/*
 * Holds the server path for changing a group chat's information.
 */
namespace LandaTix.Code.ViewModels
{
    /// <summary>
    /// 服务器接口路径
    /// </summary>
    public static class HttpAPIEnum
    {
        public const string ModifyGroupChatInfo = "/group/modifyinfo";
    }
}
