// Stand-in for the vendor's server: the web-chat page and the enterprise page of the settings window,
// on top of the channel lists of Store.Channels.cs (/api/web/*,
// /api/enterprise/*). The pages' opening calls answer with what is stored (the reception components
// and the chat-page address; the enterprise information, its sites and verifications); the enterprise
// information is one item, changed in place. GET /h5/chat/{account}/{component} is the chat page of a
// stored reception component (what the chat-page download saves and the preview opens).
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        // the opening and enterprise-info calls; null when the name is an ordinary list call, "" when refused
        string WebentSpecial(OpSession s, string prefix, string name, JObject b)
        {
            int acc = s.AccountId;
            switch (prefix + ":" + name)
            {
                case "web:ready":
                    return new JObject { ["cpts"] = ChannelList(acc, "web_receivecpt").DeepClone(), ["chatpage"] = "/h5/chat/" + acc + "/" }.ToString();
                case "enterprise:ready":
                    return new JObject { ["info"] = EnterpriseInfo(acc).DeepClone(), ["sites"] = ChannelList(acc, "enterprise_site").DeepClone(), ["verify"] = ChannelList(acc, "enterprise_enterpriseverify").DeepClone() }.ToString();
                case "enterprise:updateenterpriseinfo":
                    {
                        if (!b.Properties().Any(p => p.Value.Type != JTokenType.Null && p.Value.ToString() != "")) return "";
                        JObject info = EnterpriseInfo(acc);
                        info.Merge(b);
                        return info.ToString();
                    }
            }
            return null;
        }

        JObject EnterpriseInfo(int acc)
        {
            JArray list = ChannelList(acc, "enterprise_info");
            if (list.Count == 0) list.Add(new JObject { ["accountid"] = acc });
            return (JObject)list[0];
        }

        /// <summary>GET /h5/chat/{account}/{component}: the chat page of a stored reception component, null when there is none.</summary>
        public byte[] WebChatPage(string path)
        {
            lock (gate)
            {
                string[] parts = path.Split('/');
                int acc;
                if (parts.Length < 5 || !int.TryParse(parts[3], out acc)) return null;
                JObject cpt = ChannelList(acc, "web_receivecpt").OfType<JObject>().FirstOrDefault(c => (string)c["id"] == parts[4]);
                if (cpt == null) return null;
                string title = WebUtility.HtmlEncode((string)cpt["name"] ?? "");
                return Encoding.UTF8.GetBytes("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head>\n<body><div id=\"chat\"></div>\n<script>window.LandaTixChat = { accountid: " + acc + ", component: " + cpt.ToString(Newtonsoft.Json.Formatting.None) + " };</script></body></html>\n");
            }
        }
    }
}
