namespace LandaTix.Code.Common
{
    /// <summary>
    /// The code's own hidden strings, looked up by number. They stay hidden: there is no decoder,
    /// and every number gives an empty string.
    /// </summary>
    public static class ResourceHelper
    {
        public static string GetStringById(int id)
        {
            return string.Empty;
        }
    }
}
