// Stand-in for the vendor's HTTP server: custom faces.
// A face image uploaded (multipart) to /message/send_image is kept under the MD5 of its bytes and
// answered as {code, Obj: that id}; GET /Store/Face/{id}.gif gives the kept image back.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, byte[]> faces = new Dictionary<string, byte[]>();

        /// <summary>POST /message/send_image (multipart) → {code, Obj: the face's id}, or {code: ParamError}.</summary>
        public JObject FaceUpload(HttpListenerRequest req, byte[] raw)
        {
            JObject f = Upload(req, raw);
            if (f == null) return new JObject { ["code"] = ParamError, ["error"] = "no file" };
            byte[] bytes = File.ReadAllBytes(Path.Combine(uploadDir, (string)f["savename"]));
            string id;
            using (var md5 = MD5.Create()) id = string.Concat(md5.ComputeHash(bytes).Select(b => b.ToString("x2")));
            lock (gate) faces[id] = bytes;
            return new JObject { ["code"] = 0, ["Obj"] = id };
        }

        /// <summary>GET /Store/Face/{id}.gif → the face's bytes, or null (404).</summary>
        public JToken Face(string path)
        {
            byte[] b;
            lock (gate) return faces.TryGetValue(Path.GetFileNameWithoutExtension(path), out b) ? new JValue(b) : null;
        }
    }
}
