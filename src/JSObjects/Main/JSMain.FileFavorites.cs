/*
 * Lets browser JavaScript pick local files through WinForms dialogs, upload an image and register
 * it as a server-side favorite, fetch favorites, and create local folders. Each public method
 * returns true at once, and any result reaches the page later through the IJavascriptCallback. The
 * picker methods pass positional arguments (path, code, message), while the favorite methods pass
 * a single JSON string such as {"code":0,"items":[...]}. Dialogs are shown on the parent form's UI
 * thread, and network and disk work runs on Task.Run workers. The folder methods only create a
 * directory when the requested subpath stays inside the base folder chosen by key.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Database;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Protocol;
using LandaTix.Code.Socket;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// JS本地主类
    /// </summary>
    public partial class JSMain
    {
        #region UI操作
            #region 打开本地文件选择对话框
                /// <summary>
                /// 打开本地文件选择对话框
                /// </summary>
                /// <param name="callback">回调</param>
                /// <returns></returns>
                public bool OpenFileSelectDialog(IJavascriptCallback callback)
                {
                    try
                    {
                        EnumErrorCode code =  EnumErrorCode.error;
                        string filename = "";

                        var isHandle = false;
                        var isOver = false;

                        //选择文件
                        var dialog = new OpenFileDialog();
                        // Filter string from resources decides which file types the dialog lists;
                        // this picker has no type check of its own beyond that filter.
                        dialog.Filter = Res.Setting.String82;


                        // The dialog runs on the UI thread. The callback receives (path,
                        // code, message), with an empty path on cancel.
                        if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(dialog.ShowDialog)) != DialogResult.OK)
                        {
                            callback.ExecuteAsync(string.Empty, (int)EnumErrorCode.error, Res.Setting.String73);
                            return true;
                        }
                        
                        // Control.Invoke blocks this thread until the dialog closes, so FileName
                        // is set here only after the user confirmed a choice.
                        filename = dialog.FileName;
                        var file = new FileInfo(filename);
                        // Length is in bytes, and the test is strictly greater, so a file exactly
                        // at Config.Pic_Normal_Size_Max is returned as chosen and not cut.
                        isOver = file.Length > Config.Pic_Normal_Size_Max;

                        //如果是图片，且文件尺寸，大于指定值，则裁剪
                        if (isOver)
                        {
                            // Cutting runs on a thread-pool task, so this method returns true
                            // before the cut ends, and the callback fires later from that worker
                            // thread.
                            Task.Run(() =>
                            {
                                try
                                {
                                    //裁剪
                                    var resize = ImageHandle.Cut(file.FullName);

                                    // A null result from ImageHandle.Cut is reported with the same
                                    // error code and message that a cancelled dialog uses.
                                    if (resize == null)
                                    {
                                        callback.ExecuteAsync(string.Empty, (int)EnumErrorCode.error, Res.Setting.String73);
                                        return;
                                    }

                                    // The page receives the path of the cut file from
                                    // resize.FileName, not the path the user picked.
                                    callback.ExecuteAsync(resize.FileName, (int)EnumErrorCode.success, "");
                                    return;
                                }
                                catch (Exception ex)
                                {
                                    // An exception inside the task is only logged here, and in
                                    // that case the callback is never executed.
                                    LogHelper.Log(string.Concat(Res.Setting.String131, ex.ToString()));
                                }
                                
                            });

                            return true;
                        }
                        else
                        {
                            // Files at or under the limit are handed back as picked, with success
                            // code and empty message, on the calling thread.
                            callback.ExecuteAsync(filename, (int)EnumErrorCode.success, "");
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions raised before the task starts, such as from dialog or
                        // FileInfo, are logged, and the method still returns true.
                        LogHelper.Log(string.Concat(Res.Setting.String131, ex.ToString()));
                    }

                    return true;
                }
            #endregion

            #region 选择文件
                /// <summary>
                /// 选择文件
                /// </summary>
                /// <param name="callback">回调</param>
                /// <returns></returns>
                public bool SelectFile(IJavascriptCallback callback)
                {
                    // The whole body runs on a worker, so Invoke blocks that worker rather than
                    // the caller, and true is returned before the user picks anything.
                    Task.Run(() =>
                    {
                        try
                        {


                            EnumErrorCode code = EnumErrorCode.error;
                            string filename = "";

                            var isHandle = false;
                            var isOver = false;

                            //选择文件
                            var dialog = new OpenFileDialog();
                            // This picker uses its own filter and, unlike OpenFileSelectDialog,
                            // applies no size limit or cutting.
                            dialog.Filter = Res.Setting.String84;

                            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(dialog.ShowDialog)) != DialogResult.OK)
                            {
                                callback.ExecuteAsync(string.Empty, (int)EnumErrorCode.error, Res.Setting.String73);
                                return;
                            }

                            filename = dialog.FileName;

                            // The callback is executed from the worker thread with the picked path
                            // and success code.
                            callback.ExecuteAsync(filename, (int)EnumErrorCode.success, "");
                            return;

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log(string.Concat(Res.Setting.String131, ex.ToString()));
                        }

                    });
                        
                    return true;
                }
            #endregion

            #region 添加一个收藏
            /// <summary>
            /// 添加一个收藏
            /// </summary>
            /// <param name="callback"></param>
            /// <returns></returns>
            public bool AddFavorite(IJavascriptCallback callback)
                {
                    // The request and JSON parsing run off the UI thread, and only the callback is
                    // marshalled back.
                    Task.Run(() =>
                    {
                        try
                        {
                            // code stays error unless the reply has HTTP 200, parses as a JSON
                            // object and carries a success "code"; "as JObject" yields null for a
                            // non-object body.
                            EnumErrorCode code = EnumErrorCode.error;

                            var httpUrl = Config.ServerURL + API.URL_ADD_FAVORITE;

                            // The request body holds only type = 0; the reply is expected to carry
                            // the favorite list under data.list.
                            HttpResult httpResult = HttpModule.HttpPost_WithAuth(httpUrl, new { type = 0 });

                            JObject json = null;

                            List<FavoriteItem> items = null;

                            if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                //转换为json
                                json = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                                if (json != null)
                                {
                                    // CheckData.Check_Int turns the "code" token into an int,
                                    // which is then cast to EnumErrorCode.
                                    code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                                }
                            }

                            if (code == EnumErrorCode.success)
                            {
                                if (json["data"] != null)
                                {
                                    // The list is read only when "data" exists; otherwise items
                                    // stays null.
                                    items = json["data"]["list"].ToObject<List<FavoriteItem>>();
                                }

                            }

                            // The payload is {"code":<int>,"items":[...]}, with "items" set to
                            // JSON null when no list was read.
                            var data = new JObject();

                            data.Add("code", (JToken)(int)code);
                            data.Add("items", items == null ? null : JToken.FromObject(items));

                            //主窗体可访问的情况下
                            this.parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                // The payload is serialized to a string with
                                // Consts.DateTimeConverter, so dates in FavoriteItem use that
                                // converter's format on the page.
                                callback.ExecuteAsync(JsonConvert.SerializeObject(data,
                                    Formatting.None,
                                    new JsonConverter[] { Consts.DateTimeConverter }));
                            });
                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere in the task is only logged, and no callback is
                            // executed for it.
                            LogHelper.Log(string.Concat(Res.Setting.String305, ex.ToString()));
                        }
                    });

                    return true;
            }
            #endregion

            #region 添加一个文件收藏
            /// <summary>
            /// 选择一个图片文件，上传后添加为收藏
            /// </summary>
            /// <param name="callback"></param>
            /// <returns></returns>
            public bool AddFileFavorite(IJavascriptCallback callback)
            {
                // Dialog, size check and task start all run on the UI thread, which is why
                // ShowDialog is called directly here without Invoke.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    try
                    {
                        EnumErrorCode code = EnumErrorCode.error;
                        string filename = "";

                        //选择文件
                        var dialog = new OpenFileDialog();
                        dialog.Filter = Res.Setting.String17;

                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            // Unlike the other pickers, a cancelled dialog returns without
                            // executing the callback at all.
                            return;
                        }

                        filename = dialog.FileName;
                        var file = new FileInfo(filename);

                        //文件尺寸大于指定值
                        if (file.Length > Config.Pic_Normal_Size_Max)
                        {
                            // Oversized files are rejected, not cut, and this reply uses the
                            // positional (path, code, message) form, not the JSON string sent at
                            // the end.
                            callback.ExecuteAsync(string.Empty, (int)code, Res.Setting.String73);
                            return;
                        }

                        // Upload and favorite registration run on a worker so the UI thread is
                        // freed once the file has been chosen.
                        Task.Run(() =>
                        {
                            try
                            {
                                //上传文件
                                var url = string.Concat(Config.ServerURL, API.URL_UPLOAD_FILE, 0.ToString(), API.URL_UPLOAD_FILE_QUERY, 1.ToString());

                                List<FormItem> formItems = new List<FormItem>();

                                // The single form item carries the local path in Value, and IsFile
                                // marks it to be sent as file content.
                                formItems.Add(new FormItem { Value = filename, IsFile = true });

                                // The upload URL joins server URL, upload path, the literal 0, a
                                // query fragment and the literal 1.
                                HttpResult httpResult = HttpModule.HttpFormPost_WithAuth(url, formItems);

                                JObject json = null;

                                FavoriteItem item = null;

                                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    //转换为json
                                    json = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                                    if (json != null)
                                    {
                                        // The upload reply is judged like the favorite replies:
                                        // HTTP 200, a JSON object and a success "code".
                                        code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                                    }
                                }

                                //上传成功后添加收藏
                                if (code == EnumErrorCode.success)
                                {
                                    // code is reset to error so that a failing second request is
                                    // not reported with the upload's success code.
                                    code = EnumErrorCode.error;

                                    url = Config.ServerURL + API.URL_ADD_FILE_FAVORITE;

                                    // content is itself a JSON string, for example
                                    // {"url":"<uploaded url>"}, built from data.url of the upload
                                    // reply.
                                    httpResult = HttpModule.HttpPost_WithAuth(url, new
                                    {
                                        type = 0,
                                        content = JsonConvert.SerializeObject(new { url = json["data"]["url"].ToString() })
                                    });

                                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                                    {
                                        //转换为json
                                        json = JsonConvert.DeserializeObject(httpResult.Html) as JObject;

                                        if (json != null)
                                        {
                                            code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                                        }
                                    }

                                    if (code == EnumErrorCode.success)
                                    {
                                        // On success the whole "data" object of the second reply
                                        // becomes the new FavoriteItem.
                                        item = json["data"].ToObject<FavoriteItem>();
                                    }
                                }

                                //主窗体可访问的情况下
                                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                                {
                                    // The payload is {"code":<int>,"item":{...}}, with "item" null
                                    // when either the upload or the registration failed.
                                    var data = new JObject();

                                    data.Add("code", (JToken)(int)code);
                                    data.Add("item", item == null ? null : JToken.FromObject(item));

                                    callback.ExecuteAsync(JsonConvert.SerializeObject(data,
                                        Formatting.None,
                                        new JsonConverter[] { Consts.DateTimeConverter }));
                                });
                            }
                            catch (Exception ex)
                            {
                                // Exceptions on the worker, such as a missing data.url, are
                                // logged, and no callback is sent.
                                LogHelper.Log(string.Concat(Res.Setting.String305, ex.ToString()));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Exceptions on the UI-thread part, such as from FileInfo, are logged the
                        // same way.
                        LogHelper.Log(string.Concat(Res.Setting.String305, ex.ToString()));
                    }

                });

                return true;
            }
            #endregion
        #endregion

        #region 文件和文件夹处理
            #region 文件夹自动创建和获取
                /// <summary>
                /// 自动创建用户图片文件夹
                /// </summary>
                /// <param name="callback"></param>
                /// <param name="pathKey">路径键</param>
                /// <returns></returns>
                public bool AutoCreateFolder(IJavascriptCallback callback, string pathKey = "path")
                {
                    try
                    {
                        // The folder comes from Config.LocalPath_User_Image, whatever pathKey
                        // holds.
                        var path = Config.LocalPath_User_Image;

                        var exist = FileHandle.CreateDirectory(path);

                        // true is returned both after creation and after a logged failure, so the
                        // caller cannot tell the two apart.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(Setting.String131 + ex.ToString());
                        return true;
                    }
                }
            #endregion

            #region （优化后）文件夹自动创建和获取
                /// <summary>
                /// 按路径键自动创建文件夹
                /// </summary>
                /// <param name="callback"></param>
                /// <param name="pathKey">路径键</param>
                /// <param name="otherPath">额外的路径</param>
                /// <returns></returns>
                public bool AutoCreateFolder2(IJavascriptCallback callback, string pathKey, string otherPath = null)
                {
                    // Creation runs on a worker, so true is returned before the folder exists.
                    Task.Run( () =>
                    {
                        try
                        {
                            // The base folder is looked up by key; a key with no path ends the
                            // task without creating anything.
                            string path = Config.GetPathForKey(pathKey);

                            if (string.IsNullOrEmpty(path))
                            {
                                return;
                            }

                            //添加额外的路径
                            var combined = Path.Combine(path, otherPath ?? "");

                            // A subpath that leaves the base folder, for example "..\\other" or an
                            // absolute path that Path.Combine returns as is, makes the task stop
                            // without creating anything.
                            if (!IsPathInsideFolder(path, combined))
                            {
                                return;
                            }

                            path = combined;

                            // With a null otherPath, Combine(path, "") yields path, so the base
                            // folder itself is created.
                            var exist = FileHandle.CreateDirectory(path);

                            return ;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log(Setting.String131 + ex.ToString());
                            return;
                        }
                    });

                    return true;
                }
            #endregion

            #region （优化后2）文件夹自动创建和获取
            /// <summary>
            /// 按路径键自动创建用户文件夹
            /// </summary>
            /// <param name="callback"></param>
            /// <param name="pathKey">路径键</param>
            /// <param name="otherPath">额外的路径</param>
            /// <returns></returns>
            public bool AutoCreateUserFolder(IJavascriptCallback callback, string pathKey, string otherPath = null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // Same flow as AutoCreateFolder2, but the base folder comes from the
                        // user-specific lookup.
                        string path = Config.GetUserPathForKey(pathKey);

                        if (string.IsNullOrEmpty(path))
                        {
                            return;
                        }

                        // The combine and containment check run only for a non-empty otherPath;
                        // otherwise the base folder is created directly.
                        if(!string.IsNullOrEmpty(otherPath))
                        {
                            //添加额外的路径
                            var combined = Path.Combine(path, otherPath ?? "");

                            // Path.GetFullPath inside this check can throw on an invalid path,
                            // which the catch below logs.
                            if (!IsPathInsideFolder(path, combined))
                            {
                                return;
                            }

                            path = combined;
                        }

                        var exist = FileHandle.CreateDirectory(path);

                        return;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Log(Setting.String131 + ex.ToString());
                        return;
                    }
                });

                return true;
            }

            /// <summary>
            /// Returns true when path resolves to basePath itself or to something beneath it,
            /// comparing fully resolved paths.
            /// </summary>
            private static bool IsPathInsideFolder(string basePath, string path)
            {
                // Trimming trailing separators and adding exactly one makes the prefix test stop
                // at folder boundaries: "C:\\a\\images\\" does not start with "C:\\a\\img\\".
                var baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The comparison is ordinal and ignores case, so "C:\\A\\Img\\x" counts as inside
                // "c:\\a\\img".
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
        #endregion
    }
    #endregion
}
