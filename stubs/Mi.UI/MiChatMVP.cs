// Stand-in for the MiChatMVP SDK's reply-key constants (the vendor's library, not served): the key
// of a reply's body.
namespace MiChatMVP.SDK
{
    public static class Config
    {
        public const string BODY = "body";
    }
}
