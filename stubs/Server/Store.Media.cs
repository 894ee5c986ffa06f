// Stand-in for the vendor's HTTP server: the media sends.
// Uploads (multipart/form-data) are stored in a folder of the stand-in's own and answered with
// the stored file's address in the shape each caller reads; the sends of images, files, videos,
// voices, image-text links and app cards go out as the operator's message (OperatorSend), stored
// in the visitor's session, with the content type of their kind.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        // ChatMessage content types (src/Models/Message/Chat)
        const int ImageType = 1, FileType = 2, VoiceType = 4, VideoType = 5, ImgTxtLinkType = 6, AppCardType = 8;

        readonly string uploadDir = Path.Combine(Path.GetTempPath(), "landatix-uploads-" + Guid.NewGuid().ToString("N"));

        /// <summary>The uploaded file (the first file part of a multipart body), stored: {url, name, savename, length}, or null.</summary>
        public JObject Upload(HttpListenerRequest req, byte[] raw)
        {
            string ct = req.ContentType ?? "";
            int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (raw == null || b < 0) return null;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + ct.Substring(b + 9).Trim('"'));
            string latin = Encoding.GetEncoding(28591).GetString(raw);
            string sep = Encoding.GetEncoding(28591).GetString(boundary);
            foreach (string part in latin.Split(new[] { sep }, StringSplitOptions.None))
            {
                int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                int fn = part.IndexOf("filename=\"", StringComparison.Ordinal);
                if (head < 0 || fn < 0 || fn > head) continue;
                string name = Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(part.Substring(fn + 10, part.IndexOf('"', fn + 10) - fn - 10)));
                string body = part.Substring(head + 4);
                if (body.EndsWith("\r\n")) body = body.Substring(0, body.Length - 2);
                byte[] bytes = Encoding.GetEncoding(28591).GetBytes(body);
                string savename = Guid.NewGuid().ToString("N") + Path.GetExtension(name);
                Directory.CreateDirectory(uploadDir);
                File.WriteAllBytes(Path.Combine(uploadDir, savename), bytes);
                return new JObject
                {
                    ["url"] = "http://" + req.Url.Authority + "/files/" + savename, ["name"] = name,
                    ["savename"] = savename, ["length"] = bytes.Length
                };
            }
            return null;
        }

        /// <summary>GET /files/{savename}: the stored upload's bytes and a content type from its extension, null when there is none.</summary>
        public JToken StoredFile(string savename, out string type)
        {
            string ext = Path.GetExtension(savename).ToLowerInvariant();
            type = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".gif" ? "image/gif" : ext == ".bmp" ? "image/bmp"
                : ext == ".mp4" ? "video/mp4" : ext == ".amr" ? "audio/amr" : ext == ".mp3" ? "audio/mpeg" : ext == ".txt" ? "text/plain" : "application/octet-stream";
            string file = Path.Combine(uploadDir, savename);
            return savename.Length > 0 && File.Exists(file) ? new JValue(File.ReadAllBytes(file)) : null;
        }

        /// <summary>An upload answered as {code, key: the file} (key null: the file's fields beside code), or {code: ParamError}.</summary>
        public JObject UploadReply(HttpListenerRequest req, byte[] raw, string key, Func<JObject, JObject> shape)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { ["code"] = ParamError, ["error"] = "no file" };
            JObject r = new JObject { ["code"] = 0 };
            JObject d = shape(f);
            if (key == null) r.Merge(d); else r[key] = d;
            return r;
        }

        /// <summary>A media send: the body's fields renamed (pairs of to, from) and given the content type, sent as the operator's message.</summary>
        public JObject MediaSend(OpSession s, JToken body, int contenttype, params string[] renames)
        {
            JObject b = body is JObject ? (JObject)body.DeepClone() : new JObject();
            for (int i = 0; i + 1 < renames.Length; i += 2) b[renames[i]] = b[renames[i + 1]];
            b["contenttype"] = contenttype;
            return OperatorSend(s, b);
        }
    }
}
