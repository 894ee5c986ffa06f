namespace LandaTix.Code
{
    /// <summary>
    /// 服务器接口: paths of the server's methods.
    /// </summary>
    public static class ChatServerMethed
    {
        public const string api_ps_setwarvalue = "/api/ps/setwarvalue";
    }
}
