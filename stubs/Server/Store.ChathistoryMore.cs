// Stand-in for the vendor's HTTP server: the chat-history "more" parse.
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    /// <summary>
    /// Chat history "more" (JSMain.ImageCopyClicks.cs ChathistoryMoreClick, ChathistoryApi.ApiMessageParse):
    /// the record's html parsed to its full text.
    /// </summary>
    public partial class Store
    {
        public JObject MessageParse(OpSession s, JToken body)
        {
            string html = Program.Str(body, "html") ?? "";
            string text = Regex.Replace(Regex.Replace(html, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
            return new JObject { ["code"] = 0, ["data"] = new JObject { ["message"] = WebUtility.HtmlDecode(text) } };
        }
    }
}
