// Stand-in for ThoughtWorks.QRCode's encoder (not served by any package registry): the members
// LandaTix calls, handing the work on to QRCoder. The picture is made of QRCodeScale pixels a
// module; the version is chosen by QRCoder when it is 0.
using System.Drawing;
using System.IO;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }

        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public int QRCodeScale { get; set; } = 4;
        public int QRCodeVersion { get; set; } = 7;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        public Bitmap Encode(string content)
        {
            return Encode(content, Encoding.UTF8);
        }

        public Bitmap Encode(string content, Encoding encoding)
        {
            var level = (QRCodeGenerator.ECCLevel)(int)QRCodeErrorCorrect;
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, level, forceUtf8: encoding.WebName == "utf-8", requestedVersion: QRCodeVersion > 0 ? QRCodeVersion : -1))
            using (var png = new PngByteQRCode(data))
                return new Bitmap(new MemoryStream(png.GetGraphic(QRCodeScale)));
        }
    }
}
