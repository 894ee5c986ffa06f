namespace LandaTix.Res
{
    /// <summary>
    ///   一个强类型的资源类: the page's error function and its unused second argument (JSMain.UserMain.cs), in Main.resx.
    /// </summary>
    internal class CommonRes
    {
        /// <summary>
        ///   showError
        /// </summary>
        internal static string Jscode_function_Error
        {
            get { return Main.ResourceManager.GetString("Jscode_function_Error"); }
        }

        /// <summary>
        ///   undefined
        /// </summary>
        internal static string _function_undefined
        {
            get { return Main.ResourceManager.GetString("_function_undefined"); }
        }
    }
}
