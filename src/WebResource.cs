/*
 * Holds a byte payload with its MIME type, built from raw bytes, from an image re-encoded as PNG,
 * or from an HTML string as UTF-8.
 */
using System.Linq;
using System.Text;
using System.Drawing;

namespace LandaTix.Code
{
    public class WebResource
    {
        public readonly byte[] data;
        public readonly string mimeType;

        public WebResource(byte[] data, string mimeType)
        {
            this.data = data;
            this.mimeType = mimeType;
        }

        public WebResource(Image image)
        {
            System.IO.MemoryStream stream;
            stream = new System.IO.MemoryStream();
            // The image is saved as PNG whatever its source format, so the type can be fixed as
            // image/png.
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            data = stream.ToArray();
            mimeType = "image/png";
        }
        public WebResource(string html)
        {
            data = Encoding.UTF8.GetBytes(html);
            mimeType = "text/html";
        }
    }
}
