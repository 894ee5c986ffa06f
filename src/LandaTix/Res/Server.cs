/*
 * Reads server endpoint paths and reply key names from the Server resources through one lazily
 * created ResourceManager. The URL properties and the int_1 and data keys each look up a resource
 * of the same name on every read, so nothing is cached beyond the manager itself.
 */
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
                // Created on first read; the base name must match the embedded resource.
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
                // GetString returns null when the resource is absent, and callers building a URL
                // would receive that null unchanged.
                get { return ResourceManager.GetString("AddFriendByQRCode"); }
            }

            internal static string DeleteFriend
            {
                get { return ResourceManager.GetString("DeleteFriend"); }
            }

            internal static string AddGroupMember
            {
                get { return ResourceManager.GetString("AddGroupMember"); }
            }

            internal static string RemoveGroupMember
            {
                get { return ResourceManager.GetString("RemoveGroupMember"); }
            }

            internal static string QuitGroup
            {
                get { return ResourceManager.GetString("QuitGroup"); }
            }
        }

        /// <summary>
        ///   回复中的键名
        /// </summary>
        internal static string int_1
        {
            // Looked up on each read, so the value is set in the resource file, not in code.
            get { return ResourceManager.GetString("int_1"); }
        }

        internal static string data
        {
            get { return ResourceManager.GetString("data"); }
        }

        /// <summary>
        ///   Numbered texts (table ids): hidden, not decoded; each is empty.
        /// </summary>
        internal static string int_102950 { get { return string.Empty; } }
        /// <summary>
        /// These numbered properties return a constant without consulting the ResourceManager.
        /// </summary>
        internal static string int_19316 { get { return string.Empty; } }
        internal static string int_112620 { get { return string.Empty; } }
        internal static string int_112782 { get { return string.Empty; } }
        internal static string int_82232 { get { return string.Empty; } }

        /// <summary>
        ///   Texts looked up by number: hidden (DEVELOPERS.md), not decoded; each is empty.
        /// </summary>
        internal static class ServerObject
        {
            internal static string ServerObject55566
            {
                // Returns a constant; nothing is read from the resource file.
                get { return string.Empty; }
            }
        }
    }
}
