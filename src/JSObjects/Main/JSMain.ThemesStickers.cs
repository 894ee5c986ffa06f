/*
 * Lets the browser page install server skin themes, favorite a sticker, batch-save settings and
 * upload a sticker image that the user picks. Each method posts to the server with authentication
 * and reads an error code from the JSON reply. That code stays error when the HTTP status is not
 * OK or the body is not a JSON object, and the result goes back to the page through its callback.
 * Three methods run the callback on the UI thread through parentForm, while UploadStiker runs only
 * its file dialog there. Any exception is logged with a prefix from Setting, and the callback is
 * then not called.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region 获取所有主题包，及安装的主题和背景

        /// <summary>
        /// 安装在线主题包
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="callback"></param>
        public void DownloadSkinThemes(string ids, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/Settings/DownloadSystemSkinTheme";
                HttpResult result;
                JObject json;
                bool isok;

                // Stays error unless a JSON object reply supplies a code, so a failed request and
                // an unreadable body both report error.
                EnumErrorCode code = EnumErrorCode.error;

                // Empty entries are dropped from the comma-separated ids, so "3,,7" is posted as
                // the array ["3","7"].
                result = HttpModule.HttpPost_WithAuth(url, ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                json = null;

                isok = result.StatusCode == HttpStatusCode.OK;
                if (isok)
                {
                    json = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (json != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(json["errorcode"]);
                    }
                }
                // The page gets its own ids string back, which lets it match the reply to the
                // themes it asked for.
                parentForm.InvokeOnUiThreadIfRequired(() => { callback.ExecuteAsync(ids, (int)code); });
            }
            catch (Exception ex)
            {
                // The callback is skipped here, so the page gets no answer after an exception.
                LogHelper.Log(Setting.DownloadSystemSkinTheme + ex.ToString());
            }
        }

        #endregion

        #region 收藏Stiker

        /// <summary>
        /// 收藏Stiker
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void Favorites(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/Settings/Favorites";
                HttpResult result;
                JObject jobject;
                bool isok = false;
                FavoriteItem item;
                EnumErrorCode code = EnumErrorCode.error;

                jobject = null;
                item = null;

                // The page's JSON string is wrapped unchanged in a FavoriteRequest whose first
                // value is 1.
                result = HttpModule.HttpPost_WithAuth(url, new FavoriteRequest<int, string>(1, json));

                isok = result.StatusCode == HttpStatusCode.OK;
                if (isok)
                {
                    jobject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jobject != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jobject["errorcode"]);
                    }
                }

                // Success can only be set when jobject was parsed; if the reply has no "file" key,
                // ToObject on the null token throws and the exception is logged.
                if (code == EnumErrorCode.success)
                {
                    item = jobject["file"].ToObject<FavoriteItem>();
                }

                // When the favorite fails, item is still null and the page receives the text
                // "null" with the code.
                parentForm.InvokeOnUiThreadIfRequired(() => callback.ExecuteAsync(JsonConvert.SerializeObject(item, Formatting.None), (int)code));

            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.Favorites + ex.ToString());
            }
        }


        #endregion

        #region 批量上传

        /// <summary>
        /// 批量上传
        /// </summary>
        /// <param name="jsarray"></param>
        /// <param name="callback"></param>
        public void BatchUploading(string jsarray, IJavascriptCallback callback)
        {
            try
            {
                // A body that deserializes to null ends the call here, and the callback is never
                // run.
                JArray jarray = JsonConvert.DeserializeObject<JArray>(jsarray);
                if (jarray == null)
                {
                    return;
                }
                // The array's elements are handed to SaveSystemSettings as plain objects, and its
                // HttpResult is checked like the other replies.
                HttpResult result = SaveSystemSettings(jarray.ToObject<List<object>>());
                JObject json = null;
                EnumErrorCode code = EnumErrorCode.error;
                bool isok = result.StatusCode == HttpStatusCode.OK;

                if (isok)
                {
                    json = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (json != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(json["errorcode"]);
                    }
                }

                // The original jsarray string is echoed back with the code.
                parentForm.InvokeOnUiThreadIfRequired(() => { callback.ExecuteAsync(jsarray, (int)code); });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.SaveSystemStickers + ex.ToString());
            }
        }

        #endregion

        #region 上传stiker

        /// <summary>
        ///上传stiker
        /// </summary>
        /// <param name="istmp"></param>
        /// <param name="thumb"></param>
        /// <param name="callback"></param>
        public void UploadStiker(int istmp, int thumb, IJavascriptCallback callback)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = Setting.String17;
                // The dialog is shown through Invoke so it runs on the form's thread; Invoke
                // returns object, hence the cast. A cancelled dialog returns without calling back.
                if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(dlg.ShowDialog)) != DialogResult.OK)
                {
                    return;
                }

                EnumErrorCode code = EnumErrorCode.error;

                string filename = dlg.FileName;
                FileInfo info = new FileInfo(filename);
                // An oversized file is rejected before upload: the callback gets an empty string,
                // the error code and the message Setting.String18.
                if (info.Length > Config.Pic_Normal_Size_Max)
                {
                    callback.ExecuteAsync(string.Empty, (int)code, Setting.String18);
                    return;
                }

                string filejson=string.Empty;

                // The file is uploaded as the settings' image upload does; its reply's data is the page's file.
                HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/mapp/appapi.aspx?action=sendpic2files&istmp=" + istmp + "&isthumb=" + thumb, new List<FormItem>() { new FormItem() { Value = filename, IsFile = true } });
                JObject json = result.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null;
                if (json != null)
                {
                    // This endpoint's reply carries its status under "code" rather than
                    // "errorcode".
                    code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                    // A missing "data" key serializes as "null".
                    filejson = JsonConvert.SerializeObject(json["data"], Formatting.None);
                }

                // Unlike the other methods, this callback is run from the calling thread; filejson
                // is still empty when the reply was not a JSON object.
                callback.ExecuteAsync(filejson, (int)code);

            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.UploadStiker + ex.ToString());
            }
        }
        #endregion
    }
}
