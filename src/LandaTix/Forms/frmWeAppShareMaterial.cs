/*
 * Shows a local HTML page in an embedded Chromium browser on a borderless custom-styled form, and
 * exposes the form to page script as "host". When the main frame finishes loading, it gathers the
 * account ID, server URL, Media_type, Multiple and AppID into a JSON object and passes it to the
 * page's setImgText function. Those properties are read only at that moment, so callers should set
 * them before the page loads.
 */
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects.Settings;
using LandaTix.Properties;
using LandaTix.Res;
using Mi.UI;

using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    /// <summary>
    /// Form数据资源分享给在线用户
    /// </summary>
    public class frmWeAppShareMaterial : UIForm
    {
        internal ChromiumWebBrowser webBrowser;

        public string AppID { get; set; }

        public int Media_type { get; set; }

        public string MediaContent { get; set; }

        /// <summary>
        /// Defaults to 0 and is sent to the page under the "multiple" key.
        /// </summary>
        public int Multiple = 0;

        private System.ComponentModel.IContainer components = null;

        public frmWeAppShareMaterial()
        {
            this.Icon = Editon.Logo;
            Text = Main.String35;

            InitializeComponent();

            // The address is plain string concatenation, so the language setting becomes the last
            // part of the local file URL.
            webBrowser = new ChromiumWebBrowser("file://" + Application.StartupPath + ResUrls.HTML_WEAPPSHAREMATERIAL + Properties.Settings.Default.Language, null) { Dock = DockStyle.Fill };

            // 替换默认的右键菜单功能，禁止弹出默认菜单
            webBrowser.MenuHandler = new MenuHandler();

            // 向JS注入扩展变量
            webBrowser.JavascriptObjectRepository.Register("host", new JsWeappShareMaterialObject(this), false);

            // 启用拖放支持：
            webBrowser.DragHandler = new DragDropHandler();

            // Fires once per frame, including iframes, so the handler filters for the main frame.
            webBrowser.FrameLoadEnd += WebBrowser_FrameWeappShareLoadEnd;

            // 替换资源加载体系，以便使用自定义的资源加载机制
            webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();

            Controls.Add(webBrowser);

            ShowRadius = false;
            ShowShadow = true;

            this.ShowIcon = true;

            ShowTitle = false;
            ShowDragStretch = true;
            ShowRect = true;
            this.Style = UIStyle.Custom;
            ShowFullScreen = false;
        }

        private void WebBrowser_FrameWeappShareLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                if (!e.Frame.IsMain)
                    return;  // 用于指示帧是不是主帧，相对于嵌套在Frame里面的iframe，这个可以忽略

                // Runs asynchronously through the delegate's BeginInvoke, and any error inside is
                // logged rather than raised.
                Action handleAction = () =>
                {
                    try
                    {
                        JObject data = new JObject();
                        data.Add("sendUserID", Code.Config.AccountID);
                        data.Add("sendServerURL", Code.Config.ServerURL);
                        // The cast stores the number as a JSON integer rather than as a string.
                        data.Add("media_type", (JToken)Media_type);

                        data.Add("multiple", (JToken)Multiple);
                        data.Add("appID", AppID);

                        // FrameLoadEnd is raised off the UI thread, so the script call is
                        // marshalled back to the form's thread.
                        BeginInvoke(new Action(() =>
                        {
                            // Compact serialization yields one call such as
                            // setImgText({"media_type":1,"multiple":0,...}), with string values
                            // quoted and escaped as JavaScript literals.
                            webBrowser.ExecuteScriptAsync("setImgText(" + JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None) + ")");
                        }));
                    }
                    catch (Exception ex)
                    {
                        Code.Common.LogHelper.Log("WebBrowser_FrameWeappShareLoadEnd()：" + ex.ToString());
                    }
                };

                handleAction.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Code.Common.LogHelper.Log("Form_FrameHelptDocLoadEnd()：" + ex.ToString());
            }
        }

        /// <summary>
        /// 让界面支持JS执行
        /// </summary>
        /// <param name="script"></param>
        public void ExecuteJavascript(string script)
        {
            // Runs the script without waiting, so no result comes back to the caller.
            webBrowser.ExecuteScriptAsync(script);
        }

        private void frmWeAppShareMaterial_Load(object sender, EventArgs e)
        {
            // Resets the width to the designer's 1200 when the form loads.
            this.Width = 1200;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1200, 768);
            this.Name = "frmWeAppShareMaterial";
            this.Text = "frmWeAppShareMaterial";
            this.Load += new System.EventHandler(this.frmWeAppShareMaterial_Load);
            this.ResumeLayout(false);
        }

        #endregion Windows 窗体设计器生成的代码
    }
}
