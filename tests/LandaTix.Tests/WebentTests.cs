/*
 * Drives the settings window's JSInterface calls for the web-chat receive components and the
 * enterprise pages against the test server. The constructor opens the settings page through the
 * Session. If that throws, it disposes the Session before rethrowing, because xUnit does not
 * dispose a test whose constructor failed. Call is the central helper: it notes where the page's
 * script log ends, posts the call to the UI thread and waits for the first later script that
 * starts with the expected reply. Json, Temp and Log then unwrap callback JSON, give unique temp
 * files and read the day's chat log, where opened links are recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings window's web-chat page and enterprise page against the
    /// server stand-in.
    /// </summary>
    [Collection("ui")]
    public class WebentTests : IDisposable
    {
        private readonly Session s = new Session();
        private ChromiumWebBrowser page;

        public WebentTests()
        {
            try
            {
                page = s.OpenSettings();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Every FSettings form is closed on the UI thread before the Session goes, copied to a
            // list first because closing a form changes Application.OpenForms.
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>The page's call (JSON texts passed as strings, or callback); the next script it leads to that starts with reply.</summary>
        private string Call(string reply, string method, params string[] args)
        {
            // Only scripts logged after this point count, so a reply left by an earlier call
            // cannot satisfy the wait.
            int start = page.ScriptLog.Count;
            // Each argument is serialized as a JSON string, except the literals callback and 1,
            // which pass as written; for example {} reaches the page as the quoted string "{}".
            s.Ui.Post(() => page.CallFromPage("JSInterface." + method + "(" + string.Join(",", args.Select(a => a == "callback" || a == "1" ? a : Newtonsoft.Json.JsonConvert.SerializeObject(a))) + ")"));
            string found = null;
            // On timeout, the failure message lists the whole script log to show what came back
            // instead.
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(start).FirstOrDefault(x => x.StartsWith(reply))) != null, reply + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>The reply a callback was given as a JSON text.</summary>
        private static JObject Json(string script)
        {
            // For a script callback("{...}"); the text after the first ( with the trailing ) and ;
            // removed is wrapped in [ ] and parsed as an array. Its single string element is then
            // parsed again as the object.
            return JObject.Parse((string)JArray.Parse("[" + script.Substring(script.IndexOf('(') + 1).TrimEnd(')', ';') + "]")[0]);
        }

        private static string Temp(string ext)
        {
            // A new GUID per call keeps the files of different tests and runs apart.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        private static string Log()
        {
            string file = LandaTix.Code.Config.CacheDir + "/Logs" + "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            // Returns an empty text while the log does not exist yet, so a caller can still take
            // its length as the starting point.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        [Fact]
        public void WebChatPage_ReceiveComponents_QRCode_ChatPageAndSDK()
        {
            JObject saved = Json(Call("callback(", "webSaveReceiveCpt", "{\"name\":\"Home page\",\"color\":\"blue\"}", "callback"));
            string id = (string)saved["data"]["id"];
            Assert.Contains("Home page", Call("callback(", "webGetReceiveCpts", "{}", "callback"));
            JObject ready = Json(Call("callback(", "webReady", "{}", "callback"));
            // The chat page path from webReady is completed by appending the saved component's id.
            string chatpage = (string)ready["data"]["chatpage"] + id;
            Assert.Equal("blue", (string)ready["data"]["cpts"][0]["color"]);

            // the H5 page's QR code, shown and saved
            using (var img = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String((string)JArray.Parse("[" + Call("callback(", "createQRCodeH5", LandaTix.Code.Config.ServerURL + chatpage, "callback").Substring(9).TrimEnd(')') + "]")[0]))))
                Assert.True(img.Width > 20);
            // downQRCodeH5 opens a save dialog, which s.PickFile answers with this path; the
            // callback then reports the chosen path back.
            string png = Temp(".png");
            int start = page.ScriptLog.Count;
            s.Ui.Post(() => page.CallFromPage("JSInterface.downQRCodeH5(" + Newtonsoft.Json.JsonConvert.SerializeObject("{\"url\":\"" + chatpage + "\"}") + ",callback)"));
            s.PickFile(png);
            s.Ui.WaitFor(() => page.ScriptLog.Skip(start).Contains("callback(" + Newtonsoft.Json.JsonConvert.SerializeObject(png) + ")"), "qr saved");
            Assert.True(new FileInfo(png).Length > 0);

            // the chat page downloaded and previewed
            string html = Temp(".html");
            start = page.ScriptLog.Count;
            s.Ui.Post(() => page.CallFromPage("JSInterface.downChatPage(" + Newtonsoft.Json.JsonConvert.SerializeObject("{\"url\":\"" + chatpage + "\"}") + ",callback)"));
            s.PickFile(html);
            s.Ui.WaitFor(() => page.ScriptLog.Skip(start).Any(x => x.StartsWith("callback(")), "chat page saved");
            Assert.Contains("<title>Home page</title>", File.ReadAllText(html));
            // Taking the log length before the call lets the check look only at what cptPreview
            // wrote, where an opened link appears as OpenBrowser: followed by the full URL.
            int logged = Log().Length;
            Call("callback(true)", "cptPreview", "{\"url\":\"" + chatpage + "\"}", "callback");
            Assert.Contains("OpenBrowser:" + LandaTix.Code.Config.ServerURL + chatpage, Log().Substring(logged));

            // the SDK for the page's server
            string js = Temp(".js");
            // downloadSDK gets no callback, so completion is seen from the saved file containing
            // the quoted server name.
            s.Ui.Post(() => page.CallFromPage("JSInterface.downloadSDK(\"chat.example\")"));
            s.PickFile(js);
            s.Ui.WaitFor(() => File.Exists(js) && File.ReadAllText(js).Contains("\"chat.example\""), "sdk saved");

            // the verification file uploaded, the page told the stored file
            string file = Temp(".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(file);
            start = page.ScriptLog.Count;
            // The upload must answer status 0 and a URL from which the exact uploaded bytes can be
            // downloaded again.
            s.Ui.Post(() => page.CallFromPage("JSInterface.uploadVeriiedFile(callback)"));
            s.PickFile(file);
            s.Ui.WaitFor(() => page.ScriptLog.Skip(start).Any(x => x.StartsWith("callback(")), "verified file uploaded");
            JObject uploaded = Json(page.ScriptLog.Skip(start).First(x => x.StartsWith("callback(")));
            Assert.Equal(0, (int)uploaded["status"]);
            Assert.Equal(File.ReadAllBytes(file), new System.Net.WebClient().DownloadData((string)uploaded["data"]["url"]));

            // deleted, and a second delete refused
            Assert.Equal(0, (int)Json(Call("callback(", "webDelReceiveCpt", "{\"id\":" + id + "}", "callback"))["code"]);
            // Deleting the same id a second time must give code 1001 instead of 0.
            Assert.Equal(1001, (int)Json(Call("callback(", "webDelReceiveCpt", "{\"id\":" + id + "}", "callback"))["code"]);
            Assert.DoesNotContain("Home page", Call("callback(", "webGetReceiveCpts", "{}", "callback"));
        }

        [Fact]
        public void Enterprise_InfoSitesAndVerification_AgreementAndImage()
        {
            // An empty object must be refused with code 1001 before valid fields are accepted with
            // 0. Here replies go to named page functions, not to a callback.
            Call("enterpriseUpdateEnterpriseInfo({\"code\":1001", "enterpriseUpdateEnterpriseInfo", "{}");
            Call("enterpriseUpdateEnterpriseInfo({\"code\":0", "enterpriseUpdateEnterpriseInfo", "{\"name\":\"Landa Ltd\",\"phone\":\"010-1\"}");
            string site = Call("enterpriseAddSite(", "enterpriseAddSite", "{\"name\":\"Shop\",\"url\":\"http://shop.example\"}");
            // The reply starts with the 18 characters of enterpriseAddSite(, so Substring(18)
            // leaves the object plus the closing ); that TrimEnd removes.
            string id = (string)JObject.Parse(site.Substring(18).TrimEnd(')', ';'))["data"]["id"];
            Call("enterpriseUpdateSite({\"code\":0", "enterpriseUpdateSite", "{\"id\":" + id + ",\"name\":\"Shop 2\"}");
            Assert.Contains("Shop 2", Call("enterpriseLoadSitePage(", "enterpriseLoadSitePage"));
            Call("addEnterpriseVerify({\"code\":0", "addEnterpriseVerify", "{\"company\":\"Landa Ltd\",\"license\":\"91110000\"}");
            Call("editEnterpriseVerify({\"code\":0", "editEnterpriseVerify", "{\"id\":1,\"license\":\"91110001\"}");
            Assert.Contains("91110001", Call("getEnterpriseVerify(", "getEnterpriseVerify"));
            // The same unwrapping skips the 16 characters of enterpriseReady(. The ready data must
            // show the updated info and the renamed site.
            JObject ready = JObject.Parse(Call("enterpriseReady(", "enterpriseReady").Substring(16).TrimEnd(')', ';'));
            Assert.Equal("Landa Ltd", (string)ready["data"]["info"]["name"]);
            Assert.Equal("Shop 2", (string)ready["data"]["sites"][0]["name"]);
            Call("enterpriseDelSite({\"code\":0", "enterpriseDelSite", "{\"id\":" + id + "}");
            // A second delete of the same site must be refused with 1001.
            Call("enterpriseDelSite({\"code\":1001", "enterpriseDelSite", "{\"id\":" + id + "}");

            int logged = Log().Length;
            // Run is used rather than Post, so the call has finished before the log is read.
            s.Ui.Run(() => page.CallFromPage("JSInterface.enterpriseViewAgreements()"));
            Assert.Contains("OpenBrowser:" + LandaTix.Code.Config.ServerURL + "/h5/agreement/enterprise", Log().Substring(logged));

            string file = Temp(".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(file);
            int start = page.ScriptLog.Count;
            // The numeric arguments 1,1 pass as written, and a successful upload answers the
            // callback with 0 as its first argument.
            s.Ui.Post(() => page.CallFromPage("JSInterface.enterpriseuploadImage(callback,1,1)"));
            s.PickFile(file);
            s.Ui.WaitFor(() => page.ScriptLog.Skip(start).Any(x => x.StartsWith("callback(0,")), "image uploaded in " + string.Join("\n", page.ScriptLog));
        }
    }
}
