using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// The code's own numbered strings (JSSettings.SystemConfig.cs): hidden, read through EncodedStrings (empty).
        /// </summary>
        private static string GetString(int id)
        {
            return EncodedStrings.Get(id);
        }
    }
}
