/*
 * Builds QR code images from text sent by the browser page and returns results through CefSharp
 * JavaScript callbacks. SaveCodeImage encodes on a new thread and passes the image as a Base64
 * string, via CImageLibrary.ToBase64, to the callback on the UI thread. SaveTOIcon first asks for
 * a target file on the UI thread, then on a thread-pool task parses a JSON parameter, draws the
 * code onto a white bordered bitmap and saves it as JPEG or PNG. Errors in either method are only
 * logged, and the callback is then never called.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using ThoughtWorks.QRCode.Codec;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 保存二维码图片
        /// <summary>
        /// Returns at once; the Base64 image reaches the page later through callback.
        /// </summary>
        public void SaveCodeImage(string url, IJavascriptCallback callback)
        {
            new Thread(() =>
            {
                try
                {
                       QRCodeEncoder QREncoder = new QRCodeEncoder();
                        QREncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                        QREncoder.QRCodeScale = 5;
                        QREncoder.QRCodeVersion = 0;
                        // Uses level L here, while SaveTOIcon uses level M.
                        QREncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.L;
                        Image image = QREncoder.Encode(url);
                      
                    string base64=    LandaTix.Code.Common.CImageLibrary.ToBase64(image);
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        callback.ExecuteAsync(base64);
                    });

                }
                catch (System.Exception ex)
                {
                    // The page gets no reply on failure.
                    LogHelper.Log("二维码生成失败" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 保存二维码图片文件
        /// </summary>
        public void SaveTOIcon(string param, IJavascriptCallback callback)
        {
            // The dialog must run on the UI thread, so the whole body is marshalled there.
            this.parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.Filter = "JPG|*.jpg|PNG|*.png";
                saveDialog.Title = Res.Setting.String74;
                if (saveDialog.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling returns without calling callback.
                    return;
                }
                // FilterIndex is 1-based: 1 is the JPG entry, 2 the PNG entry.
                int index = saveDialog.FilterIndex;
                string savefile = saveDialog.FileName;

                // The file choice is captured above, so the encoding and saving run off the UI
                // thread.
                Task.Run(() =>
                {
                    try
                    {
                        // The JSON object is expected to carry "url", the text to encode, and "w",
                        // the side length in pixels of the code.
                        JObject jObject = JObject.Parse(param);
                        string url = (string)CheckData.Check_String(jObject["url"]);
                        int width = CheckData.Check_Int(jObject["w"]);
                        int border = 10;
                        int imageSize = width;

                        Image image;
                        QRCodeEncoder QREncoder = new QRCodeEncoder();
                        QREncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                        // For example, w = 300 gives scale 10, while w = 100 gives 3, which is
                        // raised to the minimum of 5.
                        int zoomFactor = width / 30;
                        if (zoomFactor < 5)
                        {
                            zoomFactor = 5;
                        }
                        QREncoder.QRCodeScale = zoomFactor;
                        QREncoder.QRCodeVersion = 0;
                        QREncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;

                        image = QREncoder.Encode(url);
                        int x, y;
                        Bitmap qrBitmap;
                        Graphics g;
                        int imgWidth, imgHeight;

                        // For example, w = 300 gives a 320 by 320 bitmap with a 10-pixel margin on
                        // every side.
                        imgWidth = width + 2 * border;
                        imgHeight = width + 2 * border;
                        qrBitmap = new Bitmap(imgWidth, imgHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                        g = Graphics.FromImage(qrBitmap);
                        // Paints every pixel white so that the margin around the code is white.
                        for (x = 0; x < imgWidth; x++)
                        {
                            for (y = 0; y < imgHeight; y++)
                            {
                                qrBitmap.SetPixel(x, y, Color.White);
                            }
                        }

                        // Stretches the encoded image to width by width, placed at the border
                        // offset.
                        g.DrawImage(image, border, border, imageSize, imageSize);
                        // Index 1 saves as JPEG and any other index as PNG, whatever extension the
                        // file name has.
                        qrBitmap.Save(savefile, index == 1 ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            // Called with no arguments, and only after the file has been written.
                            callback.ExecuteAsync();
                        });
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.Log("二维码生成失败" + ex.ToString());
                    }
                });
            });
        }

        #endregion
    }
}
