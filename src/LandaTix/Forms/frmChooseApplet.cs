/*
 * A WinForms dialog that hosts an embedded Chromium page, loaded from a local HTML file with the
 * saved language in its query string. The constructor registers a script-callable object named
 * appletbridge that wraps this form, and also attaches the menu, drag and resource handlers. When
 * the main frame finishes loading, the account id, server URL and AppID are packed into JSON and
 * passed to the page's miChat.bridge.setData on the UI thread. AppID must be set before the page
 * loads, because it is read only at that moment.
 */
namespace LandaTix.Forms
{
    using Code.Common;
    using Code.Handlers;
    using Code.JSObjects.Settings;
    using CefSharp;
    using CefSharp.WinForms;
    using Mi.UI;
    using LandaTix.Properties;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Res;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class frmChooseApplet : UIForm
    {
        internal ChromiumWebBrowser webBrowser;
        private IContainer components;

        public string AppID { get; set; }

        public string Content { get; set; }

        public frmChooseApplet()
        {
            this.Icon = Editon.Logo;
            this.Text = Main.String60;
            this.InitializeComponent();
            this.webBrowser = new ChromiumWebBrowser("file://" + Application.StartupPath + "/Html/setting/chooseApplet.html?language=" + Settings.Default.Language, null) {
                Dock = DockStyle.Fill
            };
            this.webBrowser.MenuHandler = new MenuHandler();
            // The bridge is registered before any page script runs, with isAsync false, so the
            // page sees it as a synchronous binding.
            this.webBrowser.JavascriptObjectRepository.Register("appletbridge", new JSMPAppletObject(this), false, null);
            this.webBrowser.DragHandler = new DragDropHandler();
            this.webBrowser.FrameLoadEnd += new EventHandler<FrameLoadEndEventArgs>(this.WebBrowser_FrameMPAppletLoadEnd);
            this.webBrowser.ResourceHandlerFactory = new ResourceHandlerFactory();
            base.Controls.Add(this.webBrowser);
            base.ShowRadius = false;
            base.ShowShadow = true;
            base.ShowIcon = true;
            base.ShowTitle = false;
            base.ShowDragStretch = true;
            base.ShowRect = true;
            base.Style = UIStyle.UIStyleRiber;
            base.ShowFullScreen = false;
        }

        private void WebBrowser_FrameMPAppletLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                // Only the main frame is handled, so that child frames such as iframes do not send
                // the data again.
                if (e.Frame.IsMain)
                {
                    // Delegate BeginInvoke moves the work onto a thread-pool thread, which keeps
                    // the load callback from waiting on it.
                    new Action(this.SendAppletData).BeginInvoke(null, null);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log("WebBrowser_FrameMPAppletLoadEnd" + exception.ToString());
            }
        }

        private void SendAppletData()
        {
            try
            {
                JObject data = new JObject();
                data.Add("accountid", Code.Config.AccountID);
                data.Add("server", Code.Config.ServerURL);
                data.Add("applet", this.AppID);
                // The form's BeginInvoke runs the script call on the UI thread, which owns
                // webBrowser.
                base.BeginInvoke(new Action(delegate {
                    this.webBrowser.ExecuteScriptAsync("miChat.bridge.setData(" + JsonConvert.SerializeObject(data, Formatting.None) + ")");
                }));
            }
            catch (Exception exception)
            {
                LogHelper.Log("WebBrowser_FrameMPAppletLoadEnd" + exception.ToString());
            }
        }

        /// <summary>
        /// Lets other code, such as the bridge object, run script in the page without waiting; no
        /// result comes back.
        /// </summary>
        public void ExecuteJavascript(string script)
        {
            this.webBrowser.ExecuteScriptAsync(script);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here, while base.Dispose disposes child
            // controls, webBrowser among them.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(800, 450);
            this.Text = Main.String60;
        }
    }
}
