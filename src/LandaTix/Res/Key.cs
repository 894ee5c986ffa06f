namespace LandaTix.Res
{
    /// <summary>
    ///   一个强类型的资源类: the JSON field names the server's replies carry (Key.resx).
    /// </summary>
    internal class Key
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("LandaTix.Res.Key", typeof(Key).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        ///   code
        /// </summary>
        internal static string Code
        {
            get { return ResourceManager.GetString("Code"); }
        }

        /// <summary>
        ///   data
        /// </summary>
        internal static string Data
        {
            get { return ResourceManager.GetString("Data"); }
        }
    }
}
