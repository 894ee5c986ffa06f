namespace LandaTix
{
    /// <summary>
    /// Lookup of the program's own hidden strings by number. The strings are hidden from a reader
    /// and stay hidden: this class decodes nothing and answers every number with an empty string,
    /// so what rests on them (the local database's file key and connection string) does not work.
    /// </summary>
    public static class MiChatClient
    {
        public static string 內存数据(int id)
        {
            return string.Empty;
        }
    }
}
