/*
 * Exposes bridge methods to page script for group and friend changes, the image viewer, the
 * download dialog, opening links and the clipboard. The group and friend methods share one flow: a
 * background task posts the page's JSON to a server URL with auth, reads the reply's code, then
 * switches to the form's UI thread and runs a script that calls the page function named by
 * callback. On success that function gets the inner code and the inner data as a JSON string;
 * otherwise it gets the fixed pair ServerObject55566 and String48. All work goes through the
 * shared parentForm.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 添加群成员
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        [JavascriptInterface]
        public void AddGroupMember(string json, string callback)
        {
            // The task lets the bridge call return at once while the HTTP request runs off the
            // calling thread.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The page's JSON is deserialized into an object before posting, so the server
                    // gets the same structure. If the reply is not a JSON object, the as cast
                    // yields null and the next line throws, which the catch logs, and the page
                    // function is never called.
                    JObject jsonObject = JsonConvert.DeserializeObject(HttpModule.HttpPost_WithAuth(Config.ServerURL + Res.Server.URL.AddGroupMember, JsonConvert.DeserializeObject(json)).Html) as JObject;
                    // Only this outer code decides between the success and error scripts.
                    EnumErrorCode code = (EnumErrorCode)(CheckData.Check_Int(jsonObject[Res.Key.Code]));
                    // A missing data member gives a null jData, which fails only later, inside the
                    // UI action on the success path.
                    JObject jData = (JObject)jsonObject[Res.Key.Data];
                    // BeginInvoke queues the script call on the form's thread without waiting.
                    // Errors thrown inside the queued action are not caught by this try.
                    parentForm.BeginInvoke(new System.Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The call is callback(innerCode, 'json'). For example, with data
                            // {code:0, data:{"a":1}} the script is cb(0,'{"a":1}'):
                            // JsonConvert.ToString with a single quote as delimiter turns the
                            // serialized data into a single-quoted script literal. Dates go
                            // through Consts.DateTimeConverter.
                            parentForm.ExecuteJavascript(callback + "(" + CheckData.Check_Int(jData[Res.Key.Code]) + "," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[Res.Key.Data], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), '\'') + ")");
                        }
                        else
                        {
                            // The error call passes ServerObject55566 as the first argument and
                            // String48 between single quotes, as written.
                            parentForm.ExecuteJavascript(callback + "(" + Res.Server.ServerObject.ServerObject55566 + ",'" + Res.Public.String48 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // The callback name prefixes the log entry so the failing bridge call can be
                    // told apart; the page gets no reply.
                    LogHelper.Log(callback + ex.ToString());
                }

            });
        }

        /// <summary>
        /// 移除群成员
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        [JavascriptInterface]
        public void RemoveGroupMember(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same flow as AddGroupMember, posting to the RemoveGroupMember URL.
                    JObject jsonObject = JsonConvert.DeserializeObject(HttpModule.HttpPost_WithAuth(Config.ServerURL + Res.Server.URL.RemoveGroupMember, JsonConvert.DeserializeObject(json)).Html) as JObject;
                    EnumErrorCode code = (EnumErrorCode)(CheckData.Check_Int(jsonObject[Res.Key.Code]));
                    JObject jData = (JObject)jsonObject[Res.Key.Data];
                    parentForm.BeginInvoke(new System.Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + CheckData.Check_Int(jData[Res.Key.Code]) + "," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[Res.Key.Data], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), '\'') + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(" + Res.Server.ServerObject.ServerObject55566 + ",'" + Res.Public.String48 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(callback + ex.ToString());
                }

            });
        }

        /// <summary>
        /// 退出群
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        [JavascriptInterface]
        public void QuitGroup(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Same flow as AddGroupMember, posting to the QuitGroup URL.
                    JObject jsonObject = JsonConvert.DeserializeObject(HttpModule.HttpPost_WithAuth(Config.ServerURL + Res.Server.URL.QuitGroup, JsonConvert.DeserializeObject(json)).Html) as JObject;
                    EnumErrorCode code = (EnumErrorCode)(CheckData.Check_Int(jsonObject[Res.Key.Code]));
                    JObject jData = (JObject)jsonObject[Res.Key.Data];
                    parentForm.BeginInvoke(new System.Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + CheckData.Check_Int(jData[Res.Key.Code]) + "," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[Res.Key.Data], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), '\'') + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(" + Res.Server.ServerObject.ServerObject55566 + ",'" + Res.Public.String48 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(callback + ex.ToString());
                }

            });
        }

        /// <summary>
        /// 通过二维码添加好友
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        [JavascriptInterface]
        public void AddFriendByQRCode(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                LandaTix.Code.Common.HttpResult result = new LandaTix.Code.Common.HttpResult();
                JObject jsonObject = null;
                try
                {
                    string url = Config.ServerURL + Res.Server.URL.AddFriendByQRCode;
                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    // Starting from error means a non-OK status or a reply that is not a JSON
                    // object runs the error script instead of throwing.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The body is parsed only for HTTP 200; any other status leaves jsonObject
                        // null.
                        jsonObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jsonObject != null)
                    {
                        code = (EnumErrorCode)(CheckData.Check_Int(jsonObject[Res.Key.Code]));
                    }
                    // InvokeOnUiThreadIfRequired runs the action on the form's UI thread, directly
                    // when already there.
                    this.parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The data member is read only on the success path, so error replies
                            // never touch it.
                            JObject jData = (JObject)jsonObject[Res.Key.Data];
                            parentForm.ExecuteJavascript(callback + "(" + CheckData.Check_Int(jData[Res.Key.Code]) + "," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[Res.Key.Data], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), '\'') + ")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(callback + "(" + Res.Server.ServerObject.ServerObject55566 + ",'" + Res.Public.String48 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(callback + ex.ToString());
                }

            });
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        [JavascriptInterface]
        public void DeleteFriend(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                LandaTix.Code.Common.HttpResult result = new LandaTix.Code.Common.HttpResult();
                JObject jsonObject = null;
                try
                {
                    // Same flow as AddFriendByQRCode, posting to the DeleteFriend URL.
                    string url = Config.ServerURL + Res.Server.URL.DeleteFriend;
                    result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK) {
                        jsonObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jsonObject != null) {
                        code = (EnumErrorCode)(CheckData.Check_Int(jsonObject[Res.Key.Code]));
                    }
                    this.parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            JObject jData = (JObject)jsonObject[Res.Key.Data];
                            parentForm.ExecuteJavascript(callback + "(" + CheckData.Check_Int(jData[Res.Key.Code]) + "," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[Res.Key.Data], Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }), '\'') + ")");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(callback + "(" + Res.Server.ServerObject.ServerObject55566 + ",'" + Res.Public.String48 + "')");
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(callback + ex.ToString());
                }

            });
        }

        [JavascriptInterface]
        public void CheckUpgrade()
        {
        }

        [JavascriptInterface]
        public void ViewerElement(string json)
        {
            // Deserializing happens on the calling thread, so malformed JSON throws to the caller
            // before anything is queued.
            ViewerData data = JsonConvert.DeserializeObject<ViewerData>(json);
            parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
            {
                // Every call reuses the shared FViewer.Instance rather than opening a new form.
                FViewer.Instance.ShowViewer(data);
            }));
        }

        [JavascriptInterface]
        public void DownLoadRadarsatImage()
        {
            parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
            {
                // A new FDownLoad is built on each call, and ShowDialog keeps the UI action
                // running until the dialog closes.
                LandaTix.Forms.FDownLoad fDownLoad = new LandaTix.Forms.FDownLoad();
                fDownLoad.ShowDialog();
            }));
        }

        [JavascriptInterface]
        public void RunApp(string url)
        {
            Task.Factory.StartNew(() =>
            {
                // The URL is passed to OpenBrowser unchanged, and the background task keeps the
                // bridge call from waiting on it.
                CheckData.OpenBrowser(url);
            });
        }

        [JavascriptInterface]
        public void ToClipboard(string istxt, string content)
        {
            parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
            {
                // Only the exact string "true" takes the plain-text path. Any other value,
                // including "True" or null, is copied as HTML.
                if (istxt == "true")
                {
                    // Clipboard access needs the STA UI thread, which is why both clipboard
                    // methods dispatch there first.
                    Clipboard.SetDataObject(content);
                }
                else
                {
                    CopyHtmlToClipBoard(content);
                }
            }));
        }

        [JavascriptInterface]
        public void MainClipboard(string content)
        {
            parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
            {
                Clipboard.SetDataObject(content);
            }));
        }

        [JavascriptInterface]
        public void closeElement(string code)
        {
            // Conversion runs on the calling thread: a non-numeric string throws to the caller,
            // and null converts to 0.
            EnumErrorCode errorCode = (EnumErrorCode)Convert.ToInt32(code);
            parentForm.InvokeOnUiThreadIfRequired(new System.Action(() =>
            {
                // A code of 0 makes no script call; any other value runs the script.
                if (errorCode != 0)
                {
                    parentForm.ExecuteJavascript(Res.Server.ServerObject.ServerObject55566 + Res.Public.String48 + "')");
                }
            }));
        }
    }
}
