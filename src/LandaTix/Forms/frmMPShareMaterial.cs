/*
 * Shows a local HTML settings page in an embedded Chromium browser inside a styled dialog, and
 * passes it startup parameters. The page can call back through a "service" object bound to this
 * form. When the main frame finishes loading, the form collects account, app and media settings
 * into JSON and calls the page's setParam function. Set AppID, Media_type and Multiple before the
 * page loads, because their values are read at that moment.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Windows.Forms;
using Mi.UI;
using LandaTix.Code.JSObjects.Settings;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code;

namespace LandaTix.Forms
{
    public class frmMPShareMaterial : UIForm
    {
        internal ChromiumWebBrowser webBrowser;
        private System.ComponentModel.IContainer components = null;

        public string AppID { get; set; }
        public int Media_type { get; set; }
        public string MediaContent { get; set; }
        /// <summary>
        /// Sent to the page unchanged; stays 0 unless a caller assigns it before load.
        /// </summary>
        public int Multiple = 0;

        public frmMPShareMaterial()
        {
            this.Icon = Res.Editon.Logo;
            this.Text = Res.Main.String35;

            InitializeComponent();
            this.Style = Mi.UI.UIStyle.Lawngreen;

            this.ShowIcon = true;
            this.ShowTitle = false;

            this.ShowRect = true;
            this.ShowShadow = true;
            this.ShowRadius = false;

            this.ShowFullScreen = false;
            this.ShowDragStretch = true;

            // The page reads the UI language from the query string, e.g.
            // ...MPShareMaterial.html?language=en.
            webBrowser = new ChromiumWebBrowser("file://" + Application.StartupPath + "/Html/setting/MPShareMaterial.html?language=" + LandaTix.Properties.Settings.Default.Language);
            webBrowser.Dock = DockStyle.Fill;
            this.Controls.Add(webBrowser);

            //js绑定对象
            webBrowser.JavascriptObjectRepository.Register("service", new JSMPShareMaterialObject(this), false, null);

            //右键菜单事件
            webBrowser.MenuHandler = new MenuHandler();
            //拖放事件
            webBrowser.DragHandler = new DragDropHandler();
            //文件处理事件
            webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();

            // Parameters can only be pushed once the page's setParam function exists, so sending
            // waits for this event.
            this.webBrowser.FrameLoadEnd += WebBrowser_FrameMPShareLoadEnd;
        }

        private void WebBrowser_FrameMPShareLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // Subframes also raise FrameLoadEnd; filtering to the main frame sends the
                // parameters only once per page load.
                if (e.Frame.IsMain)
                {
                    // Runs SendParams asynchronously so the browser's event callback returns at
                    // once.
                    new Action(SendParams).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("info:" + ex.ToString());
            }
        }

        public void ExecuteJavascript(string script)
        {
            webBrowser.ExecuteScriptAsync(script);
        }

        private void frmMPShareMaterial_Load(object sender, EventArgs e)
        {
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

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1200, 768);
            this.Name = "frmMPShareMaterial";
            this.ControlBox = false;
            this.Text = "帖子";
            this.Load += new System.EventHandler(this.frmMPShareMaterial_Load);

            this.ResumeLayout(false);
        }

        private void SendParams()
        {
            try
            {
                JObject data = new JObject();
                data.Add("AccountID", Config.AccountID);
                data.Add("AppID", AppID);
                data.Add("Media_type", Media_type);
                data.Add("Multiple", Multiple);
                data.Add("ServerURL", Config.ServerURL);

                // Marshals back to the form's UI thread before touching the browser control.
                this.BeginInvoke(new Action(() =>
                {
                    // Formatting.None yields a one-line object literal, e.g.
                    // setParam({"AccountID":...,"Multiple":0,...}).
                    webBrowser.ExecuteScriptAsync("setParam(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("info:" + ex.ToString());
            }
        }
    }
}
