/*
 * Shows a QR code for a string at a given pixel size, with a save button that writes it as a PNG.
 * The constructor encodes and scales the image once. SaveTo reuses that image and closes the form
 * with OK only after a successful save.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using LandaTix.Code.Common;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Forms
{
    /// <summary>
    /// 保存二维码: shows the QR code of an address at the size asked and saves it as a picture.
    /// </summary>
    public class FSaveQRCode : Form
    {
        private readonly Image image;

        public FSaveQRCode(string url, int width, int height)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 5;
            encoder.QRCodeVersion = 0;
            // Level L is the lowest QR error-correction level, which gives the fewest modules for
            // a given input.
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
            // The encoded bitmap is scaled to exactly width by height, e.g. 200 by 200, whatever
            // size the encoder produced.
            image = new Bitmap(encoder.Encode(url), width, height);

            this.Text = "二维码";
            // The extra 40 pixels fit the 40-pixel save button docked under the picture.
            this.ClientSize = new Size(width, height + 40);
            PictureBox box = new PictureBox { Image = image, Dock = DockStyle.Top, Height = height, SizeMode = PictureBoxSizeMode.Zoom };
            Button save = new Button { Text = "保存", Dock = DockStyle.Bottom, Height = 40 };
            save.Click += (s, e) => SaveTo();
            this.Controls.Add(box);
            this.Controls.Add(save);
        }

        private void SaveTo()
        {
            try
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG(*.png)|*.png", FileName = "qrcode.png" })
                {
                    // Cancelling the file dialog leaves the QR form open. A save that throws is
                    // logged and also leaves it open.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        image.Save(dialog.FileName, ImageFormat.Png);
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("FSaveQRCode" + ex.ToString());
            }
        }
    }
}
