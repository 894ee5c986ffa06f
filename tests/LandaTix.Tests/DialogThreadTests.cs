using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Page calls that open a file dialog, made from a worker thread as the input line makes them
    /// (issue 29): the dialog is the UI thread's, and the call's result still reaches the page.
    /// </summary>
    [Collection("ui")]
    public class DialogThreadTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>The page makes the call from a worker and file is picked in its dialog, which must be the UI thread's; the new script that starts with start.</summary>
        private string PickFromWorker(ChromiumWebBrowser page, string call, string file, string start)
        {
            int n = page.ScriptLog.Count;
            Task.Run(() => page.CallFromPage(call));
            Form dlg = s.PickFile(file);
            Assert.True(s.Ui.Run(() => !dlg.InvokeRequired), call + ": the dialog opens on the UI thread");
            string found = null;
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(n).FirstOrDefault(x => x.StartsWith(start))) != null, start + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        [Fact]
        public void FileDialogsOfPageCallsFromAWorker_AreTheUiThreads_AndTheResultReachesThePage()
        {
            string sound = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp3");
            File.WriteAllBytes(sound, new byte[1000]);
            PickFromWorker(s.Page, "JSCSharp.customSound(\"custom\")", sound, "customSoundChanged(");

            string pic = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(pic);
            ChromiumWebBrowser settings = s.OpenSettings();
            Assert.Contains("/files/", PickFromWorker(settings, "JSInterface.TAILfileDialog(true,true,callback)", pic, "callback("));
            // through the shared helper UpFileController (Util/Public.cs PickFile), from the call's own worker
            Assert.Contains("/files/", PickFromWorker(settings, "JSInterface.openWeappMaterial(\"picked\",\"{}\")", pic, "picked("));
        }
    }
}
