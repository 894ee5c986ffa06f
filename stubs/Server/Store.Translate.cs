// Stand-in for the translation service the client's Translate.BaiDuTranslate posts to (Baidu's general
// translation API; the client reaches it through Res.Editon.TranslateServer).
// This file: the translation, answered in that service's reply shape.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>
        /// {from, to, trans_result: [{src, dst}]}: dst is the text sent, marked with the target language;
        /// "auto" is answered with zh for text holding CJK characters, else en. Without q, from or to:
        /// {error_code, error_msg} as the service gives it.
        /// </summary>
        public JObject Translate(string q, string from, string to)
        {
            if (string.IsNullOrEmpty(q) || string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
                return new JObject { ["error_code"] = "54000", ["error_msg"] = "PARAM_FROM_TO_OR_Q_EMPTY" };
            if (from == "auto")
                from = q.Any(c => c >= '\u4e00' && c <= '\u9fff') ? "zh" : "en";
            return new JObject
            {
                ["from"] = from,
                ["to"] = to,
                ["trans_result"] = new JArray(new JObject { ["src"] = q, ["dst"] = "[" + to + "] " + q }),
            };
        }
    }
}
