/*
 * Bridges the embedded CefSharp page to the host form: each method does its work and then reports
 * back to the page by running script through parentForm.ExecuteJavascript. Form and script calls
 * are marshalled onto the UI thread with InvokeOnUiThreadIfRequired. InitSystem reads the startup
 * payload and then starts the form. UploadFile posts a file on its own thread. The other methods
 * switch status, resize or close the window, or send a filtered quick-reply list.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using Dapper;
using LandaTix.Code.Common;
using LandaTix.Code.Database;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 初始化系统
        /// </summary>
        public void InitSystem(JObject data)
        {
            // Only a success code reads the payload; any other code shows the generic failure
            // message box.
            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(data[JSField.Code]);
            List<string> chatset = null;
            List<string> recentchatset = null;
            long maxcseqid = 0;
            long maxjseqid = 0;
            long maxnseqid = 0;
            // On failure the lists stay null and the sequence ids stay zero, but the failure
            // branch never uses them.
            if (code == EnumErrorCode.success)
            {
                chatset = data["chatset"].ToObject<List<string>>();//List<string>
                recentchatset = data["recentchatset"].ToObject<List<string>>();//List<string>
                // These keys must be present, because casting a missing JToken to long throws.
                // Operators uses ?. and may be absent, in which case null is passed on.
                maxcseqid = (long)data["maxcseqid"];//long
                maxjseqid = (long)data["maxjseqid"];//long
                maxnseqid = (long)data["maxnseqid"];//long
                SettingCacheManager.AddOperators(data["Operators"]?.ToObject<List<OperatorItem>>());//添加本地已有联系人缓存
            }
            // Parsing and the operator cache update run on the calling thread. Only the form and
            // script calls are marshalled to the UI thread.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                //处理成功
                if (code == EnumErrorCode.success)
                {
                    // The page gets the full init payload first, and then the form starts with the
                    // extracted sets and sequence ids.
                    this.parentForm.ExecuteJavascript(MessageJsHelper.CreateInitSystem(JsonConvert.SerializeObject(data)));
                    this.parentForm.SystemStart(chatset, recentchatset, maxcseqid, maxjseqid, maxnseqid);
                }
                //处理失败
                else
                {
                    parentForm.ExecuteJavascript(MessageJsHelper.CreateMessageBox(JsonConvert.SerializeObject(new MessageBoxContent<string, string>(Res.Public.String1, Res.Login.String1))));
                }
            });
        }

        /// <summary>
        /// 加载时调用
        /// </summary>
        public void MainLoad(string name)
        {
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                FormHelper.OpenForm(name);
            });
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string UploadFile(string filename)
        {
            // The upload runs on a new thread so the caller is not blocked. Its outcome reaches
            // the page only through script, never through the return value.
            new Thread(() =>
            {
                try
                {
                    bool success = false;
                    string avatarurl = string.Empty;
                    string requestUrl = Config.ServerURL + "/upload.ashx";
                    List<FormItem> list = new List<FormItem>();
                    FormItem formItemFile = new FormItem();
                    formItemFile.Value = filename;
                    formItemFile.IsFile = true;
                    list.Add(formItemFile);
                    HttpResult result = HttpModule.HttpFormPost_WithAuth(requestUrl, list);
                    JObject jo = null;
                    // A non-OK status, a body that is not a JSON object, or a non-success code all
                    // leave success false, which shows the failure box.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jo = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jo != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jo[JSField.Code]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                                avatarurl = CheckData.Check_String(jo[JSField.Avatarurl]);
                            }
                            else
                            {
                                success = false;
                            }
                        }
                    }
                    // Exceptions thrown before this point, such as malformed JSON or HTTP errors,
                    // are only logged, and the page gets no message.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success == false)
                        {
                            parentForm.ExecuteJavascript(MessageJsHelper.CreateMessageBox(Res.Main.UploadFileFailed, "确定", "window.mi.view($m.alert,'close');"));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(MessageJsHelper.CreateFunc_uploadFileComplete(avatarurl));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Res.Main.UploadFileFailed + ex.ToString());
                }
            }).Start();
            // The return value is always empty, whatever the upload's outcome.
            return "";
        }

        /// <summary>
        /// 改变状态
        /// </summary>
        /// <param name="status"></param>
        public void StatusChange(string status)
        {
            parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
            {
                // The status string goes through Check_Int before being cast to
                // EnumOperatorStatus.
                parentForm.ChangeStatus((EnumOperatorStatus)CheckData.Check_Int(status));
            }));
        }

        /// <summary>
        /// 窗口操作
        /// </summary>
        /// <param name="cmd"></param>
        public void BusinessFilesChange(int cmd)
        {
            parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
            {
                // 1 minimizes the window and 3 closes it. 2 and 4 both toggle between maximized
                // and normal and send the new state to the page. Any other value does nothing.
                if (cmd == 1)
                {
                    parentForm.WindowState = FormWindowState.Minimized;
                    return;
                }
                if (cmd == 2)
                {
                    parentForm.ExecuteJavascript(MessageJsHelper.CreateBusinessFilesChange(parentForm.MaxNormalSwitch().ToString()));
                    return;
                }
                if (cmd == 3)
                {
                    parentForm.Close();
                    return;
                }
                if (cmd == 4)
                {
                    parentForm.ExecuteJavascript(MessageJsHelper.CreateBusinessFilesChange(parentForm.MaxNormalSwitch().ToString()));
                    return;
                }
            }));
        }

        /// <summary>
        /// Loads the current operator's quick replies, filters them by key, and sends the result to
        /// the page as JSON.
        /// </summary>
        public void FastReplyChange(string key)
        {
            var list = FastReplyDBHelper.GetFastReplyList(Config.OperatorID);
            // A null or whitespace key keeps the whole list. Otherwise an item matches if its
            // title contains the key, or if its contenttype is at most 1 and its content contains
            // the key. For example, key "abc" matches the title "xabcx". The match is a
            // case-sensitive substring test.
            if (!key.IsNullOrWhiteSpace())
            {
                list = list.Where(a => a.title.Contains(key) || (a.contenttype <= 1 && a.content.Contains(key))).ToList();
            }
            JObject data = this.ParseFastreplyData(list);
            parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
            {
                this.parentForm.ExecuteJavascript(MessageJsHelper.CreateFastReplyChange(JsonConvert.SerializeObject(data, Consts.DateTimeConverter)));
            }));
        }
    }
}
