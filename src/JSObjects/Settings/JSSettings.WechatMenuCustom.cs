/*
 * Bridges calls from a CefSharp browser page to the settings form for WeChat menus, custom
 * replies, media upload and download, QR codes, material/template/applet views and the auth code.
 * Almost every method queues its work through parentForm.VoidFunction and first records the page's
 * callback name and JSON payload in the shared fields callbackName and json (and, for uploads,
 * istmp, thumb, width and height). Later steps, such as SaveCacheToLocal, take no payload argument
 * and read those fields. Several methods answer through the stored jscb callback rather than the
 * callback name they receive. Menu and custom-reply payloads are cached per account under keys
 * built from the current friend's Server_CustomerCode.
 */
using CefSharp;
using LandaTix.Code.ComObjects.Settings;
using System;
using System.Collections;
using System.Windows.Forms;
using Mi.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mi.Common;
using Newtonsoft.Json.Converters;
using ICSharpCode.SharpZipLib.Zip;
using LandaTix.Forms;
namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Only records the callback name and payload in the shared fields; nothing else happens
        /// here, so any effect comes from whatever reads callbackName and json afterwards.
        /// </summary>
        public void wechatUpdPush(string callback, string json)
        {    
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
            }));
        }

        /// <summary>
        /// Same as wechatUpdPush: the callback name and payload are stored and nothing else runs.
        /// </summary>
        public void wechatDelPush(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
            }));
        }

        /// <summary>
        /// Answers through the stored jscb with an empty string, so jscb must already be set when
        /// this runs.
        /// </summary>
        public void wechatMenuInit(string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.json = json;
                this.jscb.Success("");
            }));
        }

        /// <summary>
        /// Returns without answering the page when the callback can no longer execute or the
        /// payload is null or empty. Otherwise the JSON is read as an untyped ArrayList and handed
        /// to syncMenus before "ok" is sent. A malformed payload throws inside the queued delegate,
        /// so Success is never reached.
        /// </summary>
        public void setMenu(IJavascriptCallback jscb, string json)
        {
            if (!jscb.CanExecute || string.IsNullOrEmpty(json))
            {
                return;
            }
            this.parentForm.VoidFunction(new Action(delegate {
                this.parentForm.syncMenus(JsonConvert.DeserializeObject<ArrayList>(json));
                jscb.Success("ok");
            }));
        }

        /// <summary>
        /// Takes the first menu-tree entry whose code equals the current friend's customer code. It
        /// saves the payload under WECHAT_MENUS_CACHE_ plus that code, which is the key
        /// wechatGetApi reads, then reloads the left menus and maximizes the form.
        /// </summary>
        public void syncMenu(string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                string message = "";
                FSettings parentForm = this.parentForm;
                var tree = parentForm.setRuntime2Tree;
                // If menu data or the current friend is missing, the lookup is skipped and message
                // stays empty. ToTip then gets an empty string, the same as on success; only a
                // failed match produces text.
                if (((tree.menuData != null) && (tree.menuData.data != null)) && (parentForm.CurrFriend != null))
                {
                    bool found = false;
                    foreach (FriendMenu menu in tree.menuData.data)
                    {
                        if (menu.code == parentForm.CurrFriend.Server_CustomerCode)
                        {
                            MaterialMessageCache.SaveToSQLight(new MaterialMessageCache().FromJSON(json), "WECHAT_MENUS_CACHE_" + menu.code);
                            parentForm.LoadLeftMenus(menu.code);
                            parentForm.WindowState = FormWindowState.Maximized;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        message = "微信菜单列表中找不到对应的微信公众号。";
                    }
                }
                LandaTix.Code.Common.tipOther.ToTip(message, false);
            }));
        }

        public void wechatGetCustom(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                string message = "";
                WechatCustomCache cache = new WechatCustomCache();
                FSettings parentForm = this.parentForm;
                if ((parentForm.setRuntime2Tree.menuData != null) && (parentForm.setRuntime2Tree.menuData.data != null) && (parentForm.CurrFriend != null))
                {
                    bool found = false;
                    foreach (FriendMenu menu in parentForm.setRuntime2Tree.menuData.data)
                    {
                        if (menu.code == parentForm.CurrFriend.Server_CustomerCode)
                        {
                            // The payload is saved in the account's custom-reply cache (not the
                            // menu cache wechatGetApi reads) before it is parsed as custom replies.
                            MaterialMessageCache.SaveToSQLight(new MaterialMessageCache().FromJSON(this.json), "WECHAT_CUSTOM_CACHE_" + menu.code);
                            // FromJSON reports through flag whether the payload parsed. The panel
                            // is only cleared and refilled when flag is true and CustomPanel
                            // exists; otherwise the payload is still cached but the panel keeps
                            // its old content.
                            bool flag;
                            cache = new WechatCustomCache().FromJSON(this.json, out flag);
                            if (flag && (parentForm.CustomPanel != null))
                            {
                                parentForm.CustomPanel.clean();
                                parentForm.CustomPanel.setContent(parentForm.setRuntime2Tree, cache, menu.code);
                            }
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // Unlike syncMenu, a failed match also shows a message box. The assignment
                        // inside the call sets message, so the ToTip below shows the same text.
                        MessageBox.Show(message = "微信菜单列表中找不到对应的微信公众号。", "温馨提示");
                    }
                }
                LandaTix.Code.Common.tipOther.ToTip(message, false);
            }));
        }
    
        /// <summary>
        /// wechatAddCustom, wechatUpdCustom and wechatDelCustom differ only in the mode string
        /// passed to SaveCacheToLocal. That method reads the json field, so the assignment must
        /// come before the call.
        /// </summary>
        public void wechatAddCustom(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                this.SaveCacheToLocal(this.parentForm, "add");
            }));
        }

        public void wechatUpdCustom(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.json = json;
                this.callbackName = callback;
                this.SaveCacheToLocal(this.parentForm, "upd");
            }));
        }

        public void wechatDelCustom(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                this.SaveCacheToLocal(this.parentForm, "del");
            }));
        }

        /// <summary>
        /// Builds the same key that syncMenu writes, so the page receives whatever menu payload was
        /// last saved for the current account. The result goes to the stored jscb.
        /// </summary>
        public void wechatGetApi(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                this.jscb.Success(MaterialMessageCache.QueryFromSQLight("WECHAT_MENUS_CACHE_" + (this.parentForm.CurrFriend.Server_CustomerCode)));
            }));
        }

        /// <summary>
        /// Same storage path as the custom-reply methods, using the "menu" mode.
        /// </summary>
        public void wechatUpdApi(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.json = json;
                this.callbackName = callback;
                this.SaveCacheToLocal(this.parentForm, "menu");
            }));
        }

        /// <summary>
        /// The file dialog call takes no arguments, so these fields are the only place the upload
        /// options are kept. The defaults are istmp 1 and thumb 0.
        /// </summary>
        public void wechatUploadImage(string callback, int istmp = 1, int thumb = 0)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.istmp = istmp;
                this.thumb = thumb;
                this.parentForm.openSelectFileDialog2Upload();
            }));
        }

        /// <summary>
        /// Sets width and height (700 by 1300 by default) but not thumb, which keeps whatever an
        /// earlier upload call stored.
        /// </summary>
        public void wechatUploadFixedImage(string callback, int istmp = 1, int width = 700, int height = 1300)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.istmp = istmp;
                this.width = width;
                this.height = height;
                this.parentForm.openSelectFileDialog2Upload();
            }));
        }

        /// <summary>
        /// Only istmp is set; thumb, width and height keep the values left by earlier calls.
        /// </summary>
        public void wechatUpVoice(string callback, int istmp = 1)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.istmp = istmp;
                this.parentForm.openSelectFileDialog2Upload();
            }));
        }

        public void wechatDownloadVoice(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                this.parentForm.VoidFunction(new Action(delegate {
                    // A remote length of zero or less is treated as a missing or expired file, and
                    // no save dialog is shown.
                    if (HttpUtil.GetRemoteFileLength(url) <= 0L)
                    {
                        MessageBox.Show(this.parentForm, "抱歉，无法下载不存在或已过期的语音", Application.ProductName);
                    }
                    else
                    {
                        SaveFileDialog dialog = new SaveFileDialog();
                        // The default file name is the current time in the given pattern plus the
                        // .amr extension.
                        string str = this.parentForm.getNowTimeStr("yyyy年MM月dd号_HH时mm分ss秒");
                        dialog.AddExtension = true;
                        dialog.CreatePrompt = true;
                        dialog.Title = "保存语音";
                        dialog.FileName = str + ".amr";
                        dialog.CheckPathExists = true;
                        dialog.DefaultExt = ".amr";
                        dialog.ValidateNames = true;
                        dialog.Filter = "编码语音文件(*.amr)|*.amr";
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // The URL and the chosen path are joined with "$||$" into one string,
                            // because startDownloadVoice receives both in a single argument.
                            this.parentForm.showWaitFormCenterScreen(this.parentForm, "download_voice", "语音正在下载中，请稍后...", new WaitFormDoEventsCallback(this.parentForm.startDownloadVoice), url + "$||$" + dialog.FileName);
                        }
                    }
                }));
            }
            catch (Exception exception1)
            {
                Exception e = exception1;
                LogUtil.WriteError("wechatDownloadVoice下载语音出错：" + e.ToString());
            }
        }

        public void wechatDownloadImg(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                this.parentForm.VoidFunction(new Action(delegate {
                    if (HttpUtil.GetRemoteFileLength(url) <= 0L)
                    {
                        MessageBox.Show(this.parentForm, "抱歉，无法下载不存在或已过期的图片", Application.ProductName); 
                    }
                    else
                    {
                        // These three extensions are passed to downLoadTitledFiles, together with
                        // the URL given twice.
                        string[] cagery = new string[] { ".jpg", ".png", ".gif" };
                        string lastDir;
                        // The directory dialog only decides whether the download starts; the files
                        // go to the form's FilesSaveTo.
                        if (File.browserSelectDirectory(this.parentForm, out lastDir))
                        {
                            File.downLoadTitledFiles(url, url, this.parentForm.FilesSaveTo, cagery);
                        }
                    }
                }));
            }
            catch (Exception exception1)
            {
                Exception e = exception1;
                LogUtil.WriteError("wechatDownloadImg下载图片出错：" + e.ToString());
            }
        }

        public void wechatDownloadQrcode(string json)
        {
            try
            {
                // The payload needs url, width and height. For example,
                // {"url":"u","width":"200","height":"200"} yields 200 by 200. A missing key or a
                // non-numeric size throws here, before anything is queued, and the catch below
                // logs it.
                JObject jObject = JsonConvert.DeserializeObject<JObject>(json);
                if (jObject != null)
                {
                    string url = (string) jObject.GetValue("url");
                    int width = int.Parse(jObject.GetValue("width").ToString());
                    int height = int.Parse(jObject.GetValue("height").ToString());
                    this.parentForm.VoidFunction(new Action(delegate {
                        string lastDir;
                        if (File.browserSelectDirectory(this.parentForm, out lastDir))
                        {
                            // The URL is passed both as the first argument and as the content
                            // query parameter. filedowncp is the completion callback.
                            this.parentForm.startWaitDownLoadFiles(url, $"/material/global/down(/api.aspx)/generateQRCodeForFile?width={width}" + "&content=" + url + $"&height={height}", new MiChatClient_stringDelegate(this.filedowncp), 300000);
                        }
                    }));
                }
            }
            catch (Exception exception1)
            {
                Exception e = exception1;
                LogUtil.WriteError("wechatDownloadQrcode下载二维码出错：" + e.ToString());
            }
        }

        /// <summary>
        /// openMaterial, openTemplate and openApplet store the callback and payload, then pass the
        /// same JSON straight to the matching form view.
        /// </summary>
        public void openMaterial(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                this.parentForm.viewMaterial(this.json);
            }));
        }

        public void openTemplate(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                this.parentForm.viewTemplate(this.json);
            }));
        }

        public void openApplet(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.json = json;
                this.callbackName = callback;
                this.parentForm.viewApplet(this.json);
            }));
        }

        /// <summary>
        /// Stores the payload through SaveCacheToLocal with the "wxjob" mode.
        /// </summary>
        public void wechatAddJobs(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate  {
                this.callbackName = callback;
                this.json = json;
                this.SaveCacheToLocal(this.parentForm, "wxjob");
            }));
        }

        /// <summary>
        /// Each branch answers through jscb exactly once and then sets it to null, so any later
        /// method that uses jscb needs it to be set again first. A missing current friend fails
        /// with a message and a dialog. An empty auth code fails with an empty message and no
        /// dialog.
        /// </summary>
        public void wechatGetAuthCode(string callback, string json)
        {
            this.parentForm.VoidFunction(new Action(delegate {
                this.callbackName = callback;
                this.json = json;
                if (this.parentForm.CurrFriend == null)
                {
                    string message = "未选择正确的公众号用户。";
                    this.jscb.Fail(message);
                    MessageBox.Show(message);
                    this.jscb = null;
                }
                else if (string.IsNullOrEmpty(this.parentForm.CurrAuthCode))
                {
                    this.jscb.Fail("");
                    this.jscb = null;
                }
                else
                {
                    string currAuthCode = this.parentForm.CurrAuthCode;
                    this.jscb.Success(currAuthCode);
                    this.jscb = null;
                }
            }));
        }
    }
}
