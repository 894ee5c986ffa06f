/*
 * Shows a data viewer as a web page, hosting a Chromium browser that loads a local page in a
 * single form reused through Instance. ShowViewer stores the given ViewerData, shows and centres
 * the form, and sends the data to the page as JSON only when PageReady is true. The page can call
 * back into the form through the JSViewer object registered as "F". Closing a visible form hides
 * it instead and tells the page to pause, so the same browser survives for the next ShowViewer
 * call.
 */
using CefSharp;
using CefSharp.WinForms;
using Mi.UI;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects.Common;
using LandaTix.Code.Models;
using LandaTix.Properties;
using LandaTix.Res;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Forms
{
    public class FViewer : UIForm
    {
        #region Instance
        /// <summary>
        /// Created on the first read of Instance and kept afterwards, since closing only hides the
        /// form.
        /// </summary>
        private static FViewer _instance;

        public static FViewer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FViewer();

                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Holds the last data passed to ShowViewer and stays set while the form is hidden.
        /// </summary>
        public ViewerData ViewerData = null;

        public FViewer()
        {
            this.Icon = Editon.Logo;

            InitializeComponent();

            this.Hide();
            this.Text = Public.String14;

            // The language is read from settings once, when the URL is built here, so later
            // setting changes don't reach this page.
            this.webBrowser = new ChromiumWebBrowser("local://viewer/index.html?lang=" + Settings.Default.Language) { Dock = DockStyle.Fill };
            // Registered with this form so page script can reach the form through "F".
            this.webBrowser.JavascriptObjectRepository.Register("F", new JSViewer(this));
            this.webBrowser.MenuHandler = new MenuHandler();
            this.webBrowser.DragHandler = new DragDropHandler();
            this.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
            this.webBrowser.RequestHandler = new RequestHandler();
            this.webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();

            this.Controls.Add(this.webBrowser);

            this.ShowRadius = false;
            this.ShowShadow = true;
            this.ShowIcon = true;
            this.ShowTitle = true;
            this.ShowDragStretch = true;
            this.ShowRect = true;
            this.Style = UIStyle.Orange;
            this.ShowFullScreen = false;
        }

        #region WebBrowser_FrameLoadEnd
        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {

        }
        #endregion

        #region Viewer_Load
        private void FViewer_Load(object sender, EventArgs e)
        {

        }
        #endregion

        #region ShowViewer
        public void ShowViewer(ViewerData data)
        {
            try
            {
                this.Text = Public.String14;

                this.Visible = true;

                SetMid();

                this.BringToFront();

                this.ViewerData = data;

                // When the page isn't ready, only the field is updated and nothing is sent to the
                // page.
                if (this.PageReady)
                {
                    // Compact JSON is placed directly in the script as the argument of the call.
                    ExecuteJavascript("Convenient.View.setViewerData(" + JsonConvert.SerializeObject(this.ViewerData, Formatting.None) + ");");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers never see a failure.
                LogHelper.Log("Viewer ShowViewer:" + ex.ToString());
            }

        }
        #endregion

        #region 执行Js脚本
        public void ExecuteJavascript(string script)
        {
            this.webBrowser.ExecuteScriptAsync(script);
        }
        #endregion

        #region FViewer_FormClosing
        private void FViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 隐藏Viewer
            if (this.Visible)
            {
                // Cancelling keeps the form and its browser alive for reuse through Instance.
                e.Cancel = true;
                this.Hide();
            }

            // Runs on every close request, even when the form was already hidden.
            ExecuteJavascript("Convenient.View.setViewerPause()");
        }
        #endregion

        #region SetMid
        public void SetMid()
        {
            // Only the location is applied: on a 1920x1080 screen a 1024x800 form lands at (448,
            // 140).
            this.SetBounds(Screen.GetBounds(this).Width / 2 - this.Width / 2, Screen.GetBounds(this).Height / 2 - this.Height / 2, this.Width, this.Height, BoundsSpecified.Location);
        }
        #endregion

        #region Release
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Viewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 27F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 800);
            this.MinimumSize = new System.Drawing.Size(1000, 800);
            this.Name = "Viewer";
            this.Text = "Viewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FViewer_FormClosing);
            this.Load += new System.EventHandler(this.FViewer_Load);
            this.ResumeLayout(false);

        }

        #endregion

        #region 属性

        internal ChromiumWebBrowser webBrowser;
        public bool PageReady = false;
        private System.ComponentModel.IContainer components = null;

        #endregion

    }
}
