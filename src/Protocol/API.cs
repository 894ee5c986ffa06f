namespace LandaTix.Code.Protocol
{
    /// <summary>
    /// 接口地址: the paths the favorites calls append to Config.ServerURL.
    /// </summary>
    public static class API
    {
        public const string URL_ADD_FAVORITE = "/favorite/add_favorite";
        public const string URL_ADD_FILE_FAVORITE = "/favorite/add_file_favorite";
        public const string URL_UPLOAD_FILE = "/favorite/upload/";
        public const string URL_UPLOAD_FILE_QUERY = "?compress=";
    }
}
