/*
 * Shows a settings window that hosts a Chromium browser on a local HTML page and links the page to
 * .NET in both directions. The constructor sets the window style, then builds the browser,
 * attaches its handlers and a script-callable object built with this form, and adds it as a
 * fill-docked child. Page script calls into .NET through that object, and ExecuteJavascript is the
 * path from .NET back into the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mi.UI;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects.Settings;
using CefSharp.WinForms;

namespace LandaTix.Forms
{
    public partial class FSettings : UIForm
    {
        internal ChromiumWebBrowser webBrowser;
        private System.ComponentModel.IContainer components = null;
        public FSettings()
        {
            InitializeComponent();
            ShowTitle = true;
            ShowFullScreen = false;
            ShowIcon = true;
            ShowShadow = true;
            ShowRadius = false;
            ShowRect = true;
            ShowDragStretch = true;
            Style = UIStyle.Blue;
            // The language setting reaches the page only as the query string.
            this.webBrowser = new ChromiumWebBrowser("file://" + Application.StartupPath + "/Html/setting/setting.html?language=" + LandaTix.Properties.Settings.Default.Language);
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.MenuHandler = new LandaTix.Code.Handlers.MenuHandler();
            // Page script sees this object as JSInterface. With isAsync false, CefSharp binds its
            // methods for synchronous calls. The object receives this form when it is created.
            this.webBrowser.JavascriptObjectRepository.Register("JSInterface",new JSSettings(this),false);
            this.Controls.Add(this.webBrowser);
            this.Icon = (Icon)LandaTix.Res.Editon.Logo;
            this.Text = LandaTix.Res.Setting.String28;
            webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();
            webBrowser.RequestHandler = new RequestHandler();
            webBrowser.DragHandler = new DragDropHandler();
            webBrowser.FrameLoadEnd += new EventHandler<FrameLoadEndEventArgs>(WebBrowser_FrameLoadEnd);
        }
        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // Loads of child frames also raise FrameLoadEnd; only the top-level page passes
                // this check.
                if (e.Frame.IsMain)
                {
                    Action action = () =>
                    {
                        try
                        {

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("WebBrowser_FrameLoadEnd:" + ex.ToString());
                        }
                    };
                    action.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, because this runs inside a browser
                // event.
                LogHelper.Log("WebBrowser_FrameLoadEnd:" + ex.ToString());
            }
        }
        public void ExecuteJavascript(string item)
        {
            // The script runs in the browser's main frame. The call neither waits for the script
            // nor returns its result.
            this.webBrowser.ExecuteScriptAsync(item);
        }
        private void FSetting_Load(object sender, EventArgs e)
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The browser was added to Controls, so the base dispose also disposes it along with
            // the form.
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = "FSetting";
            this.Text = "设置";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.FSetting_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
