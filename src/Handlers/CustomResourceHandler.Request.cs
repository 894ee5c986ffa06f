/*
 * Keeps the URL given at construction in a read-only field.
 */
namespace LandaTix.Code.Handlers
{
    public partial class CustomResourceHandler
    {
        /// <summary>
        /// 请求地址
        /// </summary>
        private readonly string requestURL;

        public CustomResourceHandler(string url)
        {
            requestURL = url;
        }
    }
}
