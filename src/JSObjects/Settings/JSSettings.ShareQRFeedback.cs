/*
 * Exposes three methods to page script. getShareQR encodes a URL as a QR image on a worker thread
 * and returns it as base64 through a named JavaScript function. saveShareQR asks the user for a
 * file, redraws the QR code at the requested size and writes it as JPEG or PNG. commitFeedback
 * posts JSON to the server on a worker thread and settles a CefSharp callback with the reply's
 * "obj" value. Both worker threads hand their results back to parentForm with BeginInvoke before
 * they touch the browser, and any exception on those threads is only logged.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取分享二维码
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        public void getShareQR(string url, string callback)
        {
            // Encoding runs on a separate thread so the calling script thread is not held up.
            new System.Threading.Thread(() =>
            {
                try
                {
                    QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    // Each QR module is drawn 5 pixels wide, using byte mode and error-correction
                    // level M.
                    qrCodeEncoder.QRCodeScale = 5;
                    qrCodeEncoder.QRCodeVersion = 0;
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

                    Image img = qrCodeEncoder.Encode(url);
                    string show_url = CImageLibrary.ToBase64(img);
                    // The loop body runs at most once; the breaks act as early exits. If the form
                    // has no handle or has been disposed, the image is dropped and no callback is
                    // made.
                    while (true)
                    {
                        if (parentForm.IsHandleCreated == false)
                            break;
                        if (parentForm.IsDisposed == true)
                            break;
                        parentForm.BeginInvoke(new Action(() =>
                        {
                            // The named script function receives the base64 image and the string
                            // 'success'.
                            this.parentForm.ExecuteJavascript($"{callback}('{show_url}','success')");
                        }));
                        break;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("生成分享二维码失败:" + e.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 保存分享二维码
        /// </summary>
        /// <param name="url"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void saveShareQR(string url, int width, int height)
        {
            if (string.IsNullOrEmpty(url))
                return;
            // The URL arrives percent-encoded and is decoded before it is put into the QR code.
            url = System.Web.HttpUtility.UrlDecode(url);
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = Res.Public.String51;
            dialog.Title = Res.Setting.String33;
            // The dialog must be shown on the UI thread, so Invoke is used to wait for the user's
            // choice.
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(dialog.ShowDialog)) == DialogResult.OK)
            {
                bool jpg = dialog.FilterIndex == 0;
                string file = dialog.FileName;
                QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                qrCodeEncoder.QRCodeScale = 5;
                qrCodeEncoder.QRCodeVersion = 0;
                qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                Image img = qrCodeEncoder.Encode(url);//网页链接 

                // The QR image is stretched to exactly width by height, so unequal values distort
                // it.
                Bitmap bp = new Bitmap(width, height);
                Graphics graphics = Graphics.FromImage(bp);
                graphics.DrawImage(img, 0, 0, width, height);

                bp.Save(file, jpg ? ImageFormat.Jpeg : ImageFormat.Png);
                img.Dispose();
                graphics.Dispose();
                // Tells the page the save finished, passing a localized message.
                parentForm.ExecuteJavascript($"saveShareQRCallback('{Res.Setting.String29}','success')");
            }
        }

        /// <summary>
        /// 提交反馈
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void commitFeedback(string param, CefSharp.IJavascriptCallback jscb)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/user/commit_feedback"
                    ;//提交反馈
                    // The param string is deserialized to a generic object, so its JSON structure
                    // is posted as it is.
                    HttpResult rotateMsg = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    bool op_ok = rotateMsg.StatusCode == System.Net.HttpStatusCode.OK;
                    JObject jData = null;
                    // Starts as error and stays that way when the status is not OK or the body is
                    // not a JSON object.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (op_ok)
                        jData = JsonConvert.DeserializeObject(rotateMsg.ResultString) as JObject;
                    if (jData != null)
                        code = (EnumErrorCode)(int)jData["code"];
                    parentForm.BeginInvoke(new Action(() =>
                    {
                        object to = null;
                        if (jData != null)
                        {
                            to = jData["obj"];
                        }
                        // Only the error code counts as failure; every other code settles the
                        // callback as success.
                        if (code == EnumErrorCode.error)
                            jscb.Failure(to);
                        else
                            jscb.Success(to);
                        // The callback is disposed after its single use.
                        jscb.Dispose();
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("提交反馈失败:" + ex.ToString());
                }
            }).Start();
        }
    }
}
