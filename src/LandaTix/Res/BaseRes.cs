/*
 * Supplies localized strings from the BaseRes resources through one lazily created
 * ResourceManager.
 */
namespace LandaTix.Res
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等 (BaseRes.resx)。
    /// </summary>
    internal class BaseRes
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first read and then reused; the base name must match the embedded
                // resource.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("LandaTix.Res.BaseRes", typeof(BaseRes).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        ///   复制的内容不能超过{0}个字符
        /// </summary>
        internal static string SysCopyLVal
        {
            // The text carries a {0} placeholder for the caller to fill; GetString returns null
            // for a missing name.
            get { return ResourceManager.GetString("SysCopyLVal"); }
        }

        /// <summary>
        ///   系统错误
        /// </summary>
        internal static string SysError
        {
            get { return ResourceManager.GetString("SysError"); }
        }
    }
}
