// Stand-in for the vendor's HTTP server: the settings page's web-uploader image upload
// (JSSettings.PasswordSecurityQuestion.cs GetAmtImg). The posted file is kept like the other uploads, in the account's file log
// (Store.Records.cs), and answered flat in the uploader's shape.
using System.Net;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>POST /file/uploadForwebUploader (multipart) → {success: 1, name, filename, size, type, url}, or {success: 0} without a file.</summary>
        public JObject WebUploaderUpload(OpSession s, HttpListenerRequest req, byte[] raw)
        {
            JObject r = RecordUpload(s, req, raw, "code", "file", f => f);
            JObject f1 = r["file"] as JObject;
            if (f1 == null) return new JObject { ["success"] = 0, ["error"] = r["error"] };
            string type;
            StoredFile((string)f1["savename"], out type);
            return new JObject { ["success"] = 1, ["name"] = f1["name"], ["filename"] = f1["savename"], ["size"] = f1["length"], ["type"] = type, ["url"] = f1["url"] };
        }
    }
}
