/*
 * Hosts a Chromium browser showing a local template settings page and feeds it the form's data
 * once that page loads. The constructor builds the browser, wires its handlers and exposes a
 * script object named nbJSAPI that holds this form, so page script can call back into it. When the
 * main frame finishes loading, LoadPageData builds a JSON object off the UI thread, then returns
 * to the UI thread to call the page's loadPage function. AppID and Content are read only at that
 * moment, so they must be set before the page finishes loading.
 */
using CefSharp;
using CefSharp.WinForms;
using LandaTix.Code.Common;
using LandaTix.Code.Handlers;
using LandaTix.Code.JSObjects.Settings;
using LandaTix.Properties;
using LandaTix.Res;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static LandaTix.Code.Config;

namespace LandaTix.Forms
{
    public class frmMPTemplate : UIForm
    {
        /// <summary>
        /// Created in the constructor and added to Controls, so the base Dispose releases it along
        /// with the form.
        /// </summary>
        internal ChromiumWebBrowser webBrowser;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 应用数据包
        /// </summary>
        public string AppData { get; set; }

        /// <summary>
        /// 构造MP Template窗体
        /// </summary>
        public frmMPTemplate()
        {
            this.Icon = LandaTix.Res.Editon.Logo;
            this.Text = LandaTix.Res.Main.String50;

            //初始化窗体
            InitializeComponent();

            // The URL carries the saved UI language as a query parameter, so the page can pick its
            // strings before any data arrives.
            webBrowser = new ChromiumWebBrowser("file://" + Application.StartupPath + "/Html/setting/MPTemplate.html?language=" + LandaTix.Properties.Settings.Default.Language, null)
            {
                Dock = DockStyle.Fill
            };

            //注册MenuHandler
            webBrowser.MenuHandler = new MenuHandler();

            //为浏览器注册JS交互类
            webBrowser.JavascriptObjectRepository.Register("nbJSAPI", new JSMPTemplateObject(this), false, null);

            //拖放支持
            webBrowser.DragHandler = new DragDropHandler();

            //注册浏览器加载完成事件
            webBrowser.FrameLoadEnd += WebBrowser_FrameMPTemplateLoadEnd;

            //注册资源管理器
            webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();

            //添加浏览器
            this.Controls.Add(webBrowser);

            // These sizes come after InitializeComponent, so they override the 800 by 450 client
            // size it sets.
            this.Width = 1024;
            this.Height = 532;
            this.ShowRadius = false;
            this.ShowShadow = false;
            this.ShowIcon = false;
            this.ShowTitle = false;
            this.ShowDragStretch = true;
            this.ShowRect = true;
            this.Style = UIStyle.Custom;
            this.ShowFullScreen = false;
        }

        /// <summary>
        /// Web浏览器内部页面加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_FrameMPTemplateLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // FrameLoadEnd also fires for child frames; checking IsMain pushes data once per
                // main page load, and again on each reload.
                if (!e.Frame.IsMain)
                    return;

                // Runs LoadPageData on a pool thread so the browser's load callback returns at
                // once.
                new Action(LoadPageData).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmMPTemplate error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 向页面传递数据
        /// </summary>
        private void LoadPageData()
        {
            try
            {
                JObject data = new JObject();
                data.Add("accountID", AccountID);
                data.Add("serverURL", ServerURL);
                data.Add("appID", AppID);
                data.Add("content", Content);

                // Script execution is sent back to the form's UI thread through the form's own
                // BeginInvoke.
                this.BeginInvoke(new Action(() =>
                {
                    // The JSON is serialized on one line and put in place of $json, so it reaches
                    // loadPage as an object literal, for example loadPage({"appID":"x",...}).
                    webBrowser.ExecuteScriptAsync("loadPage($json)".Replace("$json", JsonConvert.SerializeObject(data, Formatting.None)));
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("frmMPTemplate error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 在GUI线程中执行脚本
        /// </summary>
        /// <param name="script">执行的脚本</param>
        public void ExecuteJavascript(string script)
        {
            // Returns without waiting for the script to run or for its result.
            webBrowser.ExecuteScriptAsync(script);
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "frmMPTemplate";
            this.ResumeLayout(false);
        }
    }
}
