/*
 * These methods are called from page script and answer it through a CefSharp script callback.
 * Three of them send the page's JSON parameter to a server endpoint with authentication, read an
 * integer result code from the reply, and then, on the form's UI thread, either resume the script
 * callback or show message 9902 in the page. The avatar upload works differently. It shows a file
 * dialog on the UI thread, then shrinks the chosen image, base64-encodes it and posts it on a
 * background delegate. It returns to the form to update the stored avatar, refresh the header
 * images and resume the callback.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// JS bindValue main
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// ==================== 判断是否APP升级 ====================
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void isUpdate(string param, IJavascriptCallback callback)
        {
            string url;
            HttpResult r;
            // j starts as null because the UI lambda captures it even when the status is not OK.
            // In that case code stays error, so j is never read.
            JObject j = null;
            bool isStatusOK, isJsonOK;

            try
            {
                url = Config.ServerURL + "/Other/IsUpdate";
                // param is parsed from JSON into an object before posting. Invalid JSON throws
                // here and is only logged, so the script callback is never called.
                r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starting at error means a non-OK status or a null parse result both end in the
                // error message branch.
                var code = EnumErrorCode.error;
                isStatusOK = (r.StatusCode == HttpStatusCode.OK);
                if (isStatusOK)
                {
                    // A body that is not a JSON object makes Parse throw. The catch below logs it,
                    // and the page gets neither a callback nor a message.
                    j = (JObject)(JObject.Parse(r.Html));
                    isJsonOK = (j != null);
                    if (isJsonOK)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(j[Public.String9]);
                    }
                }
                // The HTTP call runs on whichever thread invoked this method, and only the
                // callback or message work is moved to the UI thread. The lambda reads code and j
                // as they stand after the request.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    bool message_center_success;
                    message_center_success = (code == EnumErrorCode.success);
                    if (message_center_success)
                    {
                        // On success, only the token under Public.String11 goes back to the
                        // script, serialized without indentation. The other two request methods
                        // echo param back instead.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(j[Public.String11], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ViewJs.ShowMsg(9902, Public.String33 + Public.String10));
                    }
                });
            }
            catch (System.Exception e)
            {
                LogHelper.Log(Public.String12 + e.ToString());
            }
        }
        /// <summary>
        /// ==================== 创建部门或员工 ====================
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void createEnterpriseMember(string param, IJavascriptCallback callback)
        {
            string url;
            HttpResult r;
            JObject j = null;
            bool isStatusOK, isJsonOK;

            try
            {
                url = Config.ServerURL + "/Enterprise/CreateEnterpriseMember";
                r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Same flow as isUpdate: any failure before a success code is read leaves code at
                // error.
                var code = EnumErrorCode.error;
                isStatusOK = (r.StatusCode == HttpStatusCode.OK);
                if (isStatusOK)
                {
                    j = (JObject)(JObject.Parse(r.Html));
                    isJsonOK = (j != null);
                    if (isJsonOK)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(j[Public.String9]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    bool flag = false;
                    flag = (code == EnumErrorCode.success);
                    if (flag)
                    {
                        // The script receives its own original param back, not anything from the
                        // server response.
                        callback.ExecuteAsync(param);
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ViewJs.ShowMsg(9902, Public.String33 + Public.String10));
                    }
                });
            }
            catch (System.Exception e)
            {
                // Only exceptions raised while sending or parsing reach this log, tagged with
                // Public.String14.
                LogHelper.Log(Public.String14 + e.ToString());
            }
        }
        /// <summary>
        /// ==================== 发送添加好友申请 ====================
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void sendFriendApply(string param, IJavascriptCallback callback)
        {
            string url;
            HttpResult r;
            JObject j = null;
            bool isStatusOK, isJsonOK;

            try
            {
                url = Config.ServerURL + "/Friend/SendFriendApply";
                // A different endpoint, but the error handling is identical to
                // createEnterpriseMember.
                r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                var code = EnumErrorCode.error;
                isStatusOK = (r.StatusCode == HttpStatusCode.OK);
                if (isStatusOK)
                {
                    j = (JObject)(JObject.Parse(r.Html));
                    isJsonOK = (j != null);
                    if (isJsonOK)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(j[Public.String9]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    bool f = false;
                    f = (code == EnumErrorCode.success);
                    if (f)
                    {
                        // On success the original request JSON is echoed back to the script.
                        callback.ExecuteAsync(param);
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(ViewJs.ShowMsg(9902, Public.String33 + Public.String10));
                    }
                });
            }
            catch (System.Exception e)
            {
                LogHelper.Log(Public.String16 + e.ToString());
            }
        }
        /// <summary>
        /// ==================== 上传头像图片 ====================
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void uploadHeadPic(string param, IJavascriptCallback callback)
        {
            // Invoke blocks the calling thread until the delegate finishes, which includes the
            // modal ShowDialog. The slow work is started with BeginInvoke below, so that wait ends
            // soon after the dialog closes.
            parentForm.Invoke(new Action(() =>
            {
                OpenFileDialog pic_dialog = new OpenFileDialog();
                string fileName;
                pic_dialog.Filter = Public.String17;
                // If the dialog is cancelled, nothing else happens and the script callback is
                // never called.
                if (pic_dialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = pic_dialog.FileName;
                    // BeginInvoke on a delegate runs this body on a thread-pool thread, so
                    // resizing and uploading do not block the UI thread. The fileName it captures
                    // is fixed before it starts.
                    new Action(() =>
                    {
                        FileInfo fileInfo = null;
                        Image img = null;
                        Bitmap bitmap = null;
                        MemoryStream memStream = null;
                        Stream stream = null;
                        string fileBase64 = null;
                        string url;
                        HttpResult r;
                        JObject j = null;
                        int userId = -1;
                        bool isStatusOK, isJsonOK;
                        try
                        {
                            fileInfo = new FileInfo(fileName);
                            // A file larger than 5,120,000 bytes is skipped with no message and no
                            // callback.
                            if (fileInfo.Length <= 5120000)
                            {
                                img = Image.FromFile(fileInfo.FullName);
                                // Every image is drawn into a 160x160 bitmap from its full source
                                // rectangle, so the aspect ratio is not kept. For example, an
                                // 800x400 picture is squeezed to half its width relative to its
                                // height.
                                bitmap = new Bitmap(160, 160);
                                (bitmap).SetResolution(img.HorizontalResolution, img.VerticalResolution);
                                (Graphics.FromImage(bitmap)).DrawImage((img), new Rectangle(0, 0, 160, 160), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                                memStream = new MemoryStream();
                                (bitmap).Save(memStream, fileInfo.Name.EndsWith(Public.String19) ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
                                // The saved bytes are wrapped in a new stream positioned at zero,
                                // so the conversion reads from the start.
                                stream = new MemoryStream(memStream.GetBuffer());
                                // The extension is the second dot-separated part of the name, so
                                // "a.b.png" yields "b". A name without a dot throws
                                // IndexOutOfRangeException, which the catch below logs.
                                fileBase64 = Public.String20 + fileInfo.Name.Split(new char[]{'.'})[1] + Public.String21 + StringHelper.ConvertStreamToString(stream);
                                userId = UData.UserInfo.UserID;
                                url = Config.ServerURL + Public.String22;
                                r = HttpModule.HttpPost_WithAuth(url, new
                                {
                                    user_id = userId,
                                    file_base64 = fileBase64
                                });
                                isStatusOK = (r.StatusCode == HttpStatusCode.OK);
                                // Here the body is parsed before the status is checked. A non-JSON
                                // body therefore throws and is logged even on an error status, and
                                // the callback is skipped.
                                j = (JObject)(JObject.Parse(r.Html));
                                isJsonOK = (j != null);
                                if (isStatusOK)
                                {
                                    if (isJsonOK)
                                    {
                                        // UData and SwitchHead are touched only on the UI thread.
                                        // The lambda reads the parsed reply j.
                                        parentForm.Invoke(new Action(() =>
                                        {
                                            var code = EnumErrorCode.error;
                                            code = (EnumErrorCode)CheckData.Check_Int(j[Public.String9]);
                                            if (code == EnumErrorCode.success)
                                            {
                                                JToken avatar = j[Public.String2];
                                                UData.UserInfo.Avatar = (string)avatar;
                                                // A timestamp is appended so that each refreshed
                                                // header URL differs from the one before. The second
                                                // call uses Public.String24 and the true flag.
                                                parentForm.SwitchHead(UData.UserInfo.Avatar + Public.String23 + Common.Common.GetTimestamp());
                                                parentForm.SwitchHead(UData.UserInfo.Avatar + Public.String24, true);
                                            }
                                            // The callback runs whether or not the code was
                                            // success. Unlike the other methods, a non-success
                                            // code shows no message.
                                            callback.ExecuteAsync(param);
                                        }));
                                    }
                                }
                                else
                                {
                                    // A non-OK status shows message 9902 and still resumes the
                                    // script callback.
                                    parentForm.Invoke(new Action(() =>
                                    {
                                        parentForm.ExecuteJavascript(ViewJs.ShowMsg(9902, Public.String33 + Public.String10));
                                        callback.ExecuteAsync(param);
                                    }));
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            LogHelper.Log(Public.String18 + e.ToString());
                        }
                        // This cleanup runs after either outcome, because the catch above swallows
                        // errors. Only the two memory streams are closed; img and bitmap are just
                        // released as references.
                        try
                        {
                            if (memStream != null)
                            {
                                memStream.Close();
                            }
                            if (stream != null)
                            {
                                stream.Close();
                            }
                            img = null;
                            bitmap = null;
                        }
                        catch (System.Exception e)
                        {
                            LogHelper.Log(Public.String25 + e.ToString());
                        }
                    }).BeginInvoke(null, null);
                }
            }));
        }
    }
}
