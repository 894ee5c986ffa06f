using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    /// <summary>
    /// 主窗体: members JSMain.InitConfig.cs and JSMain.EnterpriseMemberFriend.cs call (page scripts, minimise, avatar).
    /// </summary>
    public partial class FMain
    {
        /// <summary>
        /// 执行页面脚本, its result not awaited.
        /// </summary>
        public void EvalScriptAsync(string script)
        {
            webBrowser.ExecuteScriptAsync(script);
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        public void MinForm()
        {
            this.InvokeOnUiThreadIfRequired(() => this.WindowState = FormWindowState.Minimized);
        }

        /// <summary>
        /// 上传头像: the file goes to the server as the operator's avatar; the page hears the new
        /// address (uploadFileComplete) or the failure box.
        /// </summary>
        public void UploadAvatar(string fileName)
        {
            try
            {
                List<FormItem> list = new List<FormItem>();
                list.Add(new FormItem() { Value = fileName, IsFile = true });
                HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/upload.ashx", list);
                JObject jo = result.StatusCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject(result.Html) as JObject : null;
                bool success = jo != null && (EnumErrorCode)CheckData.Check_Int(jo[JSField.Code]) == EnumErrorCode.success;
                this.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                        SwitchHead(CheckData.Check_String(jo[JSField.Avatarurl]));
                    else
                        ExecuteJavascript(MessageJsHelper.CreateMessageBox(Res.Main.UploadFileFailed, "确定", "window.mi.view($m.alert,'close');"));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Main.UploadFileFailed + ex.ToString());
            }
        }

        /// <summary>
        /// 切换头像: the operator's avatar on the page (big: the large one).
        /// </summary>
        public void SwitchHead(string url, bool big = false)
        {
            ExecuteJavascript("miconn.callfun('switchHead'," + JsonConvert.SerializeObject(new { url = url, big = big }) + ")");
        }
    }
}
