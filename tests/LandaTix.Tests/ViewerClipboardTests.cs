/*
 * Checks the main page's viewer, clipboard and function-window calls from the app's side.
 * openViewer must show the shared FViewer with the given items, and the viewer's own browser must
 * pass them on through APIModule.setData once its page reports ready. Closing the viewer hides the
 * form without disposing it. The copy test reads the clipboard back on the UI thread, and for
 * copyImage it briefly points Config.ServerURL at a one-request HttpListener serving a small PNG.
 * openFunction must open MainApp.mainWebViewForm at the link with session and login details
 * appended.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The viewer, clipboard and link calls of the main page (JSMain.PersonalSettingsNotify.cs, JSMain.FastSendFaces.cs).
    /// </summary>
    [Collection("ui")]
    public class ViewerClipboardTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void OpenViewer_ShowsTheItemsAndClosingHides()
        {
            s.Page.CallFromPage("JSCSharp.openViewer({\"items\":[{\"kind\":0,\"url\":\"http://127.0.0.1:8080/v/a.png\",\"thumburl\":\"\"}],\"index\":0})");
            FViewer viewer = FViewer.Instance;
            // No wait is used here: the viewer is expected to be visible as soon as the page call
            // returns.
            Assert.True(s.Ui.Run(() => viewer.Visible));
            Assert.Equal("http://127.0.0.1:8080/v/a.png", viewer.ViewerData.items.Single().url);

            ChromiumWebBrowser page = s.Ui.Run(() => viewer.Controls.OfType<ChromiumWebBrowser>().Single());
            // F.ready() plays the viewer page's ready signal, which is what makes the app send the
            // items to that page.
            page.CallFromPage("F.ready()");
            s.Ui.WaitFor(() => page.ScriptLog.Any(x => x.StartsWith("APIModule.setData(") && x.Contains("/v/a.png")), "APIModule.setData");

            s.Ui.Run(() => viewer.Close());
            Assert.False(s.Ui.Run(() => viewer.Visible));
            // Close only hides the single FViewer, so the same instance stays usable for later
            // tests.
            Assert.False(viewer.IsDisposed);
        }

        [Fact]
        public void Copy_PutsTextHtmlAndImageOnTheClipboard()
        {
            s.Page.CallFromPage("JSCSharp.copyToClipBoard(\"hello clip\")");
            Assert.Equal("hello clip", s.Ui.Run(() => Clipboard.GetText()));

            // copyContent turns plain text to full width (Tool.ToSbc) before copying it.
            s.Page.CallFromPage("JSCSharp.copyContent(\"ab c\")");
            Assert.Equal("ａｂ　ｃ", s.Ui.Run(() => Clipboard.GetText()));

            s.Page.CallFromPage("JSCSharp.copyHtml(\"<b>bold-html</b>\")");
            Assert.Contains("<b>bold-html</b>", s.Ui.Run(() => HtmlOnClipboard()));

            // A server image: served here, in place of the stand-in, for the one call.
            string saved = Config.ServerURL;
            // The listener answers exactly one request: the thread serves a 3 by 2 PNG with one
            // red pixel, closes the response and ends.
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18089/");
            listener.Start();
            var serve = new Thread(() =>
            {
                var ctx = listener.GetContext();
                using (var bmp = new Bitmap(3, 2))
                using (var ms = new MemoryStream())
                {
                    bmp.SetPixel(1, 1, Color.Red);
                    bmp.Save(ms, ImageFormat.Png);
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.ContentLength64 = ms.Length;
                    ctx.Response.OutputStream.Write(ms.ToArray(), 0, (int)ms.Length);
                }
                ctx.Response.Close();
            }) { IsBackground = true };
            serve.Start();
            try
            {
                // copyImage gets a server-relative path, which is expected to resolve against
                // Config.ServerURL. The finally restores the URL and stops the listener even if
                // the call throws.
                Config.ServerURL = "http://127.0.0.1:18089";
                s.Page.CallFromPage("JSCSharp.copyImage(\"/files/img.png\")");
            }
            finally
            {
                Config.ServerURL = saved;
                listener.Close();
            }
            // Mono's X11 clipboard says it holds an image but does not hand a bitmap back.
            Assert.True(s.Ui.Run(() => Clipboard.ContainsImage()));
            // ContainsText being false shows that the image replaced the earlier copied content on
            // the clipboard.
            Assert.False(s.Ui.Run(() => Clipboard.ContainsText()));
        }

        private static string HtmlOnClipboard()
        {
            object data = Clipboard.GetData(DataFormats.Html);
            if (data is MemoryStream)
                return System.Text.Encoding.UTF8.GetString(((MemoryStream)data).ToArray());
            return Convert.ToString(data);
        }

        [Fact]
        public void OpenFunction_LoadsTheLinkWithTheLoginInTheFunctionWindow()
        {
            string url = "http://127.0.0.1:8080/fun/page?action=open_fun%3Areport";
            s.Page.CallFromPage("JSCSharp.openFunction(\"" + url + "\")");
            FWebView form = MainApp.mainWebViewForm;
            s.Ui.WaitFor(() => form.Visible, "function window");
            string address = s.Ui.Run(() => form.browserContainer.Address);
            // The address keeps the link, appends __jsessionid and ends with the account id and
            // operator name from Config, in that order.
            Assert.StartsWith(url + "&__jsessionid=", address);
            Assert.EndsWith("&userId=" + Config.AccountID + "&userName=" + Config.OperatorName, address);
            // The function page is then told to open the function named in the action parameter,
            // whose %3A decodes to a colon.
            s.Ui.WaitFor(() => form.browserContainer.ScriptLog.Any(x => x.Contains("openFun('open_fun:")), "openFun");
            s.Ui.Run(() => form.Close());
        }
    }
}
