namespace LandaTix.Code.JSObjects
{
    /// <summary>
    /// 页面绑定对象基类: the base of the main page's bridge; its pieces call no member of it.
    /// </summary>
    public class JSBase
    {
    }
}
