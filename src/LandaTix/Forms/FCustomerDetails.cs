/*
 * Shows a visitor's customer page in an 800 by 600 browser window and hands it the given data once
 * the page loads.
 */
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;

namespace LandaTix.Forms
{
    /// <summary>
    /// 客户资料: the customer page of a visitor in its own window, given the page's data (setParam).
    /// </summary>
    public class FCustomerDetails : Form
    {
        private readonly ChromiumWebBrowser webBrowser;

        public FCustomerDetails(string param, string visitorid)
        {
            Text = "客户资料";
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
            // The visitor id is URL-encoded so characters such as & or spaces stay inside the
            // query value.
            webBrowser = new ChromiumWebBrowser("local://customer/index.html?visitorid=" + HttpUtility.UrlEncode(visitorid)) { Dock = DockStyle.Fill };
            webBrowser.FrameLoadEnd += (s, e) =>
            {
                // Subframes are skipped. Every main-frame load, reloads included, calls setParam
                // again.
                if (e.Frame.IsMain)
                    webBrowser.ExecuteScriptAsync("setParam(" + JsonConvert.SerializeObject(param) + ")");
            };
            Controls.Add(webBrowser);
        }
    }
}
