/*
 * Lets the page pick one image file, turns a GIF into a JPG copy and shrinks large files in the
 * cache folder, then uploads the file as a form post. A second JSON post follows, carrying the
 * caller's parameters plus the upload response's data. The data from that second response goes to
 * the JavaScript callback. Failures show a page error dialog instead; exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.WinForms.Internals;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {

        /// <summary>
        /// 选择图片，压缩后上传并发送
        /// </summary>
        /// <param name="param">
        /// {
        ///     pic_type:                (int)                图片类型
        /// }
        /// 
        /// </param>
        public void sendPic(string param, IJavascriptCallback jscb)
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = Res.Public.String39;
            ofd.Multiselect = false;
            // Invoke runs ShowDialog on the form's thread and waits for it, so the result can be
            // read right here; cancelling returns without calling jscb.
            var result = (DialogResult)parentForm.Invoke(new Func<DialogResult>(ofd.ShowDialog));
            if (result != DialogResult.OK)
            {
                return;
            }
            string filePath = ofd.FileName;

            // The limit is checked on the file as chosen, before any conversion or compression.
            if(new FileInfo(filePath).Length > Config.Send_Pic_Size_Max)
            {
                parentForm.ExecuteJavascript(string.Format("showErrorDialog('{0}',{1})", Res.Public.String13, 55566));
                return;
            }

            try
            {
                var extName = Path.GetExtension(filePath);
                if (extName.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                {
                    // The JPG name is the lowercased file name with ".gif" removed, e.g. "Cat.GIF"
                    // becomes "cat.jpg".
                    string jpgFile = Path.Combine(Config.CacheImageDir, Path.GetFileName(filePath).ToLower().Replace(".gif", "") + ".jpg");
                    if (!CImageLibrary.SaveBmpToJpg(filePath, jpgFile))
                    {
                        parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(string.Format("showErrorDialog('{0}',{1})", Res.Public.String33, 55566)));
                        return;
                    }
                    filePath = jpgFile;
                }

                //获取图片大小
                Size size = CImageLibrary.GetImageSize(filePath);
                FileInfo fileInfo = new FileInfo(filePath);
                // Parsing happens inside the try, so malformed param JSON is caught and logged;
                // this same object later becomes the body of the second request.
                JObject upLoadR = JObject.Parse(param);
                int picType = CheckData.Check_Int(upLoadR["pic_type"]);
                // Either side over 1500 pixels counts, e.g. 1600x900 is large.
                bool isLarge = size.Width > 1500 || size.Height > 1500;

                //压缩图片
                if (fileInfo.Length > Config.Pic_Normal_Size_Max || (isLarge && picType == 7))
                {
                    string compressFile = Path.Combine(Config.CacheImageDir, "compress_" + Path.GetFileName(filePath));
                    bool b = false;
                    // Example: pic_type 7 at 2000x1000 takes the 800 by 1024 thumbnail path even
                    // when the file is small. A file only over Pic_Normal_Size_Max goes to
                    // Compress with 50.
                    if (fileInfo.Length > Config.Pic_Size_Max || (picType == 7 && isLarge))
                    {
                        b = CImageLibrary.GetThumbnail(filePath, compressFile, 800, 1024);
                    }
                    else
                    {
                        b = CImageLibrary.Compress(filePath, compressFile, 50);
                    }
                    if (!b)
                    {
                        parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(string.Format("showErrorDialog('{0}',{1})", Res.Public.String33, 55566)));
                        return;
                    }
                    filePath = compressFile;
                }

                //上传图片
                string url = Config.ServerURL + "/api/v1/file/picU";
                List<FormItem> items = new List<FormItem>();
                items.Add(new FormItem { Value = filePath, IsFile = true });
                // Starting at error means a non-OK status or a body that is not a JSON object both
                // count as failure.
                EnumErrorCode enumErrorCode = EnumErrorCode.error;
                HttpResult hresult = HttpModule.HttpFormPost_WithAuth(url, items);
                JObject jResult = null;
                if (hresult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jResult = JsonConvert.DeserializeObject(hresult.Html) as JObject;
                    if (jResult != null)
                    {
                        enumErrorCode = (EnumErrorCode)CheckData.Check_Int(jResult["code"]);
                    }
                }

                if (EnumErrorCode.success != enumErrorCode)
                {
                    // The message names the file actually sent, which may be the converted or
                    // compressed copy.
                    parentForm.ExecuteJavascript(string.Format("showErrorDialog('{0}',{1})", string.Format(Res.Public.String42, Path.GetFileName(filePath)), 55566));
                    return;
                }

                upLoadR["type"] = 1;
                // The upload's data is stored as a JSON string, not as a nested object, next to
                // pic_type and type 1.
                upLoadR["content"] = JsonConvert.SerializeObject(jResult["data"]);

                url = Config.ServerURL + "/api/v1/file/picU";
                hresult = HttpModule.HttpPost_WithAuth(url, upLoadR);
                // Resetting keeps the first request's success from carrying over to this one.
                enumErrorCode = EnumErrorCode.error;
                jResult = null;
                if (hresult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jResult = JsonConvert.DeserializeObject(hresult.Html) as JObject;
                    if (jResult != null)
                    {
                        enumErrorCode = (EnumErrorCode)CheckData.Check_Int(jResult["code"]);
                    }
                }

                if (EnumErrorCode.success != enumErrorCode)
                {
                    parentForm.ExecuteJavascript(string.Format("showErrorDialog('{0}',{1})", Res.Setting.String1, 55566));
                    return;
                }

                // Only this path calls jscb; every earlier return leaves the callback unanswered.
                jscb.ExecuteAsync(JsonConvert.SerializeObject(jResult["data"], Formatting.None));
            }
            catch (Exception e)
            {
                // No dialog or callback follows an exception, so the page gets no answer.
                LogHelper.Log(String.Format("MiChat PC Client Error: {0}", e.ToString()));
            }
        }

        
    }
}
