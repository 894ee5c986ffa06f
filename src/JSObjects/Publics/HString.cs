/*
 * Each constant's value is identical to its own field name.
 */
namespace LandaTix.Code.JSObjects.Publics
{
    /// <summary>
    /// 页面与接口共用的键名
    /// </summary>
    public static class HString
    {
        public const string id = "id";
        public const string name = "name";
        public const string code = "code";
    }
}
