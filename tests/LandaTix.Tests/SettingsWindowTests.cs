/*
 * Opens the settings window the way the main page does, through JSCSharp.MainLoad, and drives the
 * settings page's JSInterface calls. Results are checked in three places: the scripts the client
 * runs in that page (its ScriptLog), the server's state through ServerFixture, and the client's
 * chat log file. Open stores the found browser in the page field, which Wait, Call and the facts
 * use afterwards, so Open must run first. Each fact has its own Session. Dispose closes every
 * settings window still open before disposing the Session, so a later fact's Open finds exactly
 * one.
 */
using System;
using System.Globalization;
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
    /// The settings window, opened from the main page as a user opens it, and the settings page's
    /// calls on its bridge (JSInterface) against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class SettingsWindowTests : IDisposable
    {
        private readonly Session s = new Session();
        /// <summary>
        /// Set only by Open and null until then, so Wait and Call need Open to have run.
        /// </summary>
        private ChromiumWebBrowser page;

        public void Dispose()
        {
            // ToList copies the open forms first, because closing a form changes
            // Application.OpenForms while it is being enumerated.
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        private ChromiumWebBrowser Open()
        {
            s.Page.CallFromPage("JSCSharp.MainLoad(\"FSettings\")");
            // Run inside the WaitFor condition makes Application.OpenForms be read on the UI
            // thread.
            s.Ui.WaitFor(() => s.Ui.Run(() => Application.OpenForms.OfType<FSettings>().Any(f => f.Visible)), "settings window");
            // Single throws if there is more than one settings form or browser, which is why
            // earlier windows are closed before opening again.
            return page = s.Ui.Run(() => Application.OpenForms.OfType<FSettings>().Single().Controls.OfType<ChromiumWebBrowser>().Single());
        }

        private string Wait(string part)
        {
            string found = null;
            // LastOrDefault takes the newest matching script, and an older reply with the same
            // text also matches; on timeout the message lists the whole log.
            s.Ui.WaitFor(() => (found = page.ScriptLog.LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        [Fact]
        public void MainLoad_OpensTheSettingsPage_AndGetParameterGivesTheServerTime()
        {
            Open();
            Assert.Contains("/Html/setting/setting.html?language=", s.Ui.Run(() => page.Address));
            Assert.StartsWith("file://" + Application.StartupPath, s.Ui.Run(() => page.Address));

            page.CallFromPage("JSInterface.getParameter(callback,\"__time__\")");
            // The 19 characters after callback(" are the time in MM/dd/yyyy HH:mm:ss form, which
            // is exactly 19 characters long.
            string time = Wait("callback(").Substring("callback(\"".Length, 19);
            // Duration makes the difference absolute, so a server clock slightly ahead or behind
            // passes as long as it is within a minute.
            Assert.True((DateTime.Now - DateTime.ParseExact(time, "MM/dd/yyyy HH:mm:ss", CultureInfo.CurrentCulture)).Duration() < TimeSpan.FromMinutes(1));

            s.Ui.Run(() => Application.OpenForms.OfType<FSettings>().Single().Close());
            // A second Open after closing shows that the window opens again and that Single finds
            // only the new one.
            Open();
        }

        [Fact]
        public void ModifyPasswordSave_ChangesThePassword_TheNextLoginUsesIt_AndAWrongOldOneIsRefused()
        {
            Open();
            // A wrong old password must answer modifyPasswordSave(0, followed by more arguments;
            // the right one then answers modifyPasswordSave(1);.
            page.CallFromPage("JSInterface.modifyPasswordSave(\"{\\\"oldpassword\\\":\\\"wrong\\\",\\\"newpassword\\\":\\\"n1\\\"}\")");
            Assert.StartsWith("modifyPasswordSave(0,", Wait("modifyPasswordSave("));
            page.CallFromPage("JSInterface.modifyPasswordSave(\"{\\\"oldpassword\\\":\\\"123456\\\",\\\"newpassword\\\":\\\"n1\\\"}\")");
            Wait("modifyPasswordSave(1);");

            // switch accounts and log in again with the new password
            s.Page.CallFromPage("JSCSharp.switchLogin()");
            s.AfterClose();
            // This login succeeds only if the server kept the new password n1.
            s.LogIn("admin", "n1");
            s.Ui.WaitFor(() => s.Main.Visible && LandaTix.Code.Config.OperatorName == "admin" && s.Ui.Run(() => !Application.OpenForms.OfType<FLogin>().Any(f => f.Visible)), "logged in with the new password");
        }
    
        [Fact]
        public void BindWeiXin_BindsAndLogoutWeiXin_Unbinds_AnEmptyBindIsRefused()
        {
            Open();
            // An empty object has no openid, so the bind must be refused.
            page.CallFromPage("JSInterface.BindWeiXin(\"{}\")");
            Wait("BindOrLogoutResult('Error','绑定失败");
            page.CallFromPage("JSInterface.BindWeiXin(\"{\\\"openid\\\":\\\"o-1\\\"}\")");
            Wait("BindOrLogoutResult('OK','绑定成功");
            page.CallFromPage("JSInterface.LogoutWeiXin(\"{}\")");
            Wait("BindOrLogoutResult('OK','操作成功");
        }

        [Fact]
        public void LogoutMiChat_EndsTheSessionAndShowsTheLogin()
        {
            Open();
            string sid = LandaTix.Code.Config.SID;
            page.CallFromPage("JSInterface.LogoutMiChat(\"{}\")");
            // After the reply the test logs in as op2; the new session's SID must differ from the
            // one saved before logging out.
            Wait("viewModel.LogoutMiChatResult('OK');");
            s.LogIn("op2", "op2pass");
            s.Ui.WaitFor(() => s.Main.Visible && LandaTix.Code.Config.OperatorName == "op2", "logged in again");
            Assert.NotEqual(sid, LandaTix.Code.Config.SID);
        }

        /// <summary>A page call whose argument is this JSON text (a string argument holding JSON).</summary>
        private void Call(string method, string json, string rest = "")
        {
            // SerializeObject turns the JSON text into a quoted, escaped JS string literal; rest
            // appends further arguments after it, such as a callback name.
            page.CallFromPage("JSInterface." + method + "(" + Newtonsoft.Json.JsonConvert.SerializeObject(json) + rest + ")");
        }

        [Fact]
        public void ResetPassword_GivesAnOperatorANewPassword_AnUnknownOneIsRefused()
        {
            Open();
            // uid 99 is not an operator and must get the refusal script _m.rsb(; uid 2 gets the
            // success script _m.rs( naming that uid.
            Call("ResetPassword", "{\"uid\":99,\"newPassword\":\"x\"}");
            Wait("_m.rsb(");
            Call("ResetPassword", "{\"uid\":2,\"newPassword\":\"op2new\"}");
            Assert.Contains("{\"uid\":2}", Wait("_m.rs('"));
            // The server's login takes the lowercase hex MD5 of the password, and error 0 shows
            // op2's new password is accepted.
            Assert.Equal(0, (int)ServerFixture.Post("/login", new { accountid = 100100, name = "op2", password = Md5("op2new") })["error"]);
        }

        [Fact]
        public void CheckPassword_AnswersTheRightPassword_AndRefusesAWrongOne()
        {
            Open();
            // The rest argument passes the callback's name, done, as a second string argument.
            Call("CheckPassword", "{\"password\":\"bad\"}", ",\"done\"");
            Wait("MessageHelper(");
            Call("CheckPassword", "{\"password\":\"123456\"}", ",\"done\"");
            Assert.Contains("operatorid", Wait("done(1,"));
        }

        [Fact]
        public void UpdatePasswordPolicy_KeepsThePolicy()
        {
            Open();
            Call("UpdatePasswordPolicy", "{\"minlength\":8}", ",\"policyDone\"");
            Call("UpdatePasswordPolicy", "{\"locktimes\":5}", ",\"policyDone\"");
            // An exact match: the second update must be merged into the first, not replace it.
            s.Ui.WaitFor(() => page.ScriptLog.Any(x => x == "policyDone({\"minlength\":8,\"locktimes\":5})"), "policy kept: " + string.Join("\n", page.ScriptLog));
            // An empty policy must be refused with an alert.
            Call("UpdatePasswordPolicy", "{}", ",\"policyDone\"");
            Wait("alert(");
        }

        [Fact]
        public void SetProfile_ChangesTheOperatorsProfile()
        {
            Open();
            Call("SetProfile", "{\"friendlyname\":\"Boss\",\"signature\":\"on duty\"}", ",callback");
            string reply = Wait("callback(");
            Assert.Contains("Boss", reply);
            Assert.Contains("on duty", reply);
        }

        [Fact]
        public void TailFileDialog_UploadsTheAvatar_AndSetHeadPhotoKeepsIt()
        {
            Open();
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(file);
            // Post rather than Run, because the call opens a modal file dialog and waiting on it
            // would block until PickFile answers.
            s.Ui.Post(() => page.CallFromPage("JSInterface.TAILfileDialog(true,true,callback)"));
            s.PickFile(file);
            string reply = Wait("callback(");
            // Substring(9, Length - 10) strips "callback(" and the closing parenthesis; the string
            // argument is unescaped through the array, then parsed for its url.
            string url = (string)Newtonsoft.Json.Linq.JObject.Parse((string)Newtonsoft.Json.Linq.JArray.Parse("[" + reply.Substring(9, reply.Length - 10) + "]")[0])["url"];
            // The bytes served at the returned url must equal the picked file's bytes.
            Assert.Equal(System.IO.File.ReadAllBytes(file), new System.Net.WebClient().DownloadData(url));

            Call("SetHeadPhoto", "{\"url\":\"" + url + "\"}", ",\"headDone('x\"");
            Assert.Contains(url, Wait("headDone('x',"));
        }

        [Fact]
        public void SendCode_MakesACode_AndANumberIsRequired_AndOnlyThatCodeChangesThePhone()
        {
            Open();
            // An empty phone number must be refused with an alert.
            Call("SendCode", "{\"phone\":\"\"}", ",callback");
            Wait("alert(");
            Call("SendCode", "{\"phone\":\"13800000000\"}", ",callback");
            Wait("callback()");
            Call("GetSms", "{\"page\":1,\"size\":10,\"type\":\"code\"}");
            string sms = Wait("onGetSms(");
            // Substring(9, Length - 10) strips "onGetSms(" and ")"; the first entry of the list
            // holds the code that was sent.
            string code = (string)Newtonsoft.Json.Linq.JObject.Parse(sms.Substring(9, sms.Length - 10))["list"][0]["code"];
            // A code that was never sent must be refused with modifyPhoneSave(0,; only the sent
            // code gives modifyPhoneSave(1);.
            Call("modifyPhoneSave", "{\"phone\":\"13800000000\",\"code\":\"000000x\"}");
            Wait("modifyPhoneSave(0,");
            Call("modifyPhoneSave", "{\"phone\":\"13800000000\",\"code\":\"" + code + "\"}");
            Wait("modifyPhoneSave(1);");
        }

        private static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        private static string Log()
        {
            // Today's chat log under CacheDir, joined with mixed / and \ separators; a missing
            // file reads as empty.
            string file = LandaTix.Code.Config.CacheDir + "/Logs" + "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            return System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : "";
        }

        [Fact]
        public void ApplyOpen_OpensTheWeappPageOfTheOperator_AndTheFillInPageWithoutAPassword()
        {
            Open();
            // Only log text written after this length is searched, so entries from earlier calls
            // cannot match.
            int start = Log().Length;
            page.CallFromPage("JSInterface.applyOpen(\"/weapp\")");
            page.CallFromPage("JSInterface.applyOpen(\"/passwordCode\")");
            // The wait is for the second call's URL; the /weapp URL is then expected in the same
            // new part of the log.
            s.Ui.WaitFor(() => Log().Substring(start).Contains("OpenURLDefault:http://127.0.0.1:8080/h5/passwordcode/1"), "passwordcode in the log");
            // The weapp URL must carry the account 100100 and the operator name admin.
            Assert.Contains("OpenURLDefault:http://127.0.0.1:8080/h5/weapp/100100/admin/", Log().Substring(start));
        }

        /// <summary>The page makes the call from a worker and file is picked in its dialog, which must be the UI thread's; the new script that starts with start.</summary>
        private string PickFromWorker(ChromiumWebBrowser page, string call, string file, string start)
        {
            // Scripts already logged are skipped, so only replies to this call can match.
            int n = page.ScriptLog.Count;
            // Task.Run makes the page call from a thread-pool thread, not from the UI thread.
            Task.Run(() => page.CallFromPage(call));
            Form dlg = s.PickFile(file);
            // InvokeRequired read on the UI thread is false only if the dialog was created on that
            // thread.
            Assert.True(s.Ui.Run(() => !dlg.InvokeRequired), call + ": the dialog opens on the UI thread");
            string found = null;
            // The first new script that begins with start is taken as this call's result.
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(n).FirstOrDefault(x => x.StartsWith(start))) != null, start + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        [Fact]
        public void FileDialogsOfPageCallsFromAWorker_AreTheUiThreads_AndTheResultReachesThePage()
        {
            string sound = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp3");
            // 1000 zero bytes under an .mp3 name serve as the picked sound file.
            File.WriteAllBytes(sound, new byte[1000]);
            // The main page's customSound is tried before the settings window is opened.
            PickFromWorker(s.Page, "JSCSharp.customSound(\"custom\")", sound, "customSoundChanged(");

            string pic = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new System.Drawing.Bitmap(8, 8)) bmp.Save(pic);
            ChromiumWebBrowser settings = Open();
            // The uploaded picture's URL, passed to the callback, must contain /files/.
            Assert.Contains("/files/", PickFromWorker(settings, "JSInterface.TAILfileDialog(true,true,callback)", pic, "callback("));
            // through the shared helper UpFileController (Util/Public.cs PickFile), from the call's own worker
            Assert.Contains("/files/", PickFromWorker(settings, "JSInterface.openWeappMaterial(\"picked\",\"{}\")", pic, "picked("));
        }
}
}
