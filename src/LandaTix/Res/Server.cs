namespace LandaTix.Res
{
    /// <summary>
    ///   一个强类型的资源类: the server's addresses (Server.resx) and its numbered texts.
    /// </summary>
    internal class Server
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("LandaTix.Res.Server", typeof(Server).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        ///   接口地址
        /// </summary>
        internal static class URL
        {
            internal static string AddFriendByQRCode
            {
                get { return ResourceManager.GetString("AddFriendByQRCode"); }
            }

            internal static string DeleteFriend
            {
                get { return ResourceManager.GetString("DeleteFriend"); }
            }
        }

        /// <summary>
        ///   Texts looked up by number: hidden (DEVELOPERS.md), not decoded; each is empty.
        /// </summary>
        internal static class ServerObject
        {
            internal static string ServerObject55566
            {
                get { return string.Empty; }
            }
        }
    }
}
