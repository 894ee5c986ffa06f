/*
 * Drives the settings window's channel features through its embedded browser. Each test runs
 * bridge functions as page script, waits for the reply line to appear in the browser's ScriptLog,
 * and asserts on that line. One Session per test opens FSettings in the constructor, and Dispose
 * tears it down. Picker flows open a dialog from the settings page and drive that dialog's own
 * browser, found by Dialog<T>. They then check that the choice comes back to the settings page
 * under the callback name given when the picker was opened.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings window's channels: official accounts, mini-programs, Douyin, Weibo,
    /// WeCom and WeChat customer service against the server stand-in, and the four picker dialogs.
    /// </summary>
    [Collection("ui")]
    public class ChannelsTests : IDisposable
    {
        /// <summary>
        /// Owns the UI runner and the settings window for one test; every UI access below goes
        /// through its Ui member.
        /// </summary>
        private readonly Session s = new Session();
        /// <summary>
        /// The settings window's browser, set once by the constructor and the usual target of Call
        /// and Wait.
        /// </summary>
        private ChromiumWebBrowser page;

        public ChannelsTests()
        {
            // When the constructor throws, xUnit never calls Dispose on the instance, so the catch
            // closes any opened windows and disposes the session before rethrowing.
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

        /// <summary>
        /// Each type gets its own pass on the UI runner, and the open forms are copied with ToList
        /// first, because closing a form removes it from Application.OpenForms while that
        /// collection is being enumerated.
        /// </summary>
        public void Dispose()
        {
            // the pickers and boxes first (a picker may still be modal), then the settings window
            foreach (Type t in new[] { typeof(frmMPShareMaterial), typeof(frmMPTemplate), typeof(frmWeAppShareMaterial), typeof(frmChooseApplet), typeof(MiUI.AMessageBox), typeof(FSettings) })
                s.Ui.Run(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == t).ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>A page call whose arguments are these texts (JSON texts passed as strings), or callback.</summary>
        private static void Call(ChromiumWebBrowser on, string call, params string[] args)
        {
            // Every argument except the bare word callback is JSON-serialized as a string literal,
            // so Call(page, "f", "{\"a\":1}", "pick") runs f("{\"a\":1}","pick"), while "callback"
            // stays an unquoted identifier.
            on.CallFromPage(call + "(" + string.Join(",", args.Select(a => a == "callback" ? a : Newtonsoft.Json.JsonConvert.SerializeObject(a))) + ")");
        }

        private string Wait(ChromiumWebBrowser on, string part)
        {
            string found = null;
            // Polls until some ScriptLog line contains part and returns the last such line; on
            // timeout the message lists the whole log.
            s.Ui.WaitFor(() => (found = on.ScriptLog.LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", on.ScriptLog));
            return found;
        }

        private ChromiumWebBrowser Dialog<T>() where T : Form
        {
            // Waits for a visible form of type T, then takes the last browser among its controls;
            // Single throws if two forms of T are open.
            s.Ui.WaitFor(() => Application.OpenForms.OfType<T>().Any(f => f.Visible), typeof(T).Name);
            return s.Ui.Run(() => Application.OpenForms.OfType<T>().Single().Controls.OfType<ChromiumWebBrowser>().Last());
        }

        [Fact]
        public void ShareMaterial_AndCodeTemplateMPData_OpenTheirPickers_AndThePageGetsTheChoice()
        {
            // The second argument, pick, becomes the name under which the settings page later
            // receives the chosen material.
            Call(page, "JSInterface.ShareMaterial", "{\"appid\":\"wx100\",\"media_type\":1}", "pick");
            ChromiumWebBrowser dlg = Dialog<frmMPShareMaterial>();
            Assert.StartsWith("file://" + Application.StartupPath + "/Html/setting/MPShareMaterial.html", s.Ui.Run(() => dlg.Address));
            // the appid and media type are read under Setting.String38 / String31, which hold another caller's text and a hidden string
            Wait(dlg, "setParam({\"AccountID\":100100,");
            // Only media of type 1 is requested, so the list must hold banner.png and not
            // hello.amr.
            Call(dlg, "service.wechatGetMedia", "list", "{\"media_type\":1,\"page\":1,\"size\":10}");
            string media = Wait(dlg, "list(");
            Assert.Contains("banner.png", media);
            Assert.DoesNotContain("hello.amr", media);
            // Sending the choice from the dialog is what produces the call to pick in the settings
            // page's log, checked next.
            s.Ui.Run(() => Call(dlg, "service.checkMediaSend", "{\"mediacontent\":\"{\\\"id\\\":1,\\\"title\\\":\\\"banner.png\\\"}\"}"));
            // the page's call is glued with Setting.String16/String17, which hold other callers' texts
            Assert.StartsWith("pick", Wait(page, "\"title\": \"banner.png\""));

            Call(page, "JSInterface.codeTemplateMPData", "{\"appid\":\"wx100\"}", "useTemplate");
            dlg = Dialog<frmMPTemplate>();
            // The added template must then show up in the list beside the one already present,
            // Order shipped.
            Call(dlg, "nbJSAPI.wechatAddTemplate", "added", "{\"template_id\":\"TM0002\",\"title\":\"Refund done\"}");
            Wait(dlg, "added(");
            Call(dlg, "nbJSAPI.wechatGetTemplate", "list", "{}");
            string templates = Wait(dlg, "list(");
            Assert.Contains("Order shipped", templates);
            Assert.Contains("Refund done", templates);
            // Deleting id 99 is answered with an alert in the dialog rather than a call to
            // deleted, so the wait looks for the alert.
            Call(dlg, "nbJSAPI.wechatDelTemplate", "deleted", "{\"id\":99}");
            Wait(dlg, "alert('");
            // Confirming template TM0002 hands it back to the settings page under the name
            // useTemplate given when the picker opened.
            s.Ui.Run(() => Call(dlg, "nbJSAPI.checkTemplateSend", "{\"content\":\"{\\\"template_id\\\":\\\"TM0002\\\"}\",\"appdata\":\"{\\\"appid\\\":\\\"wx100\\\"}\"}"));
            Assert.StartsWith("useTemplate", Wait(page, "TM0002"));
        }

        [Fact]
        public void WeappMaterialAndApplet_PickersListWhatTheSettingsPageStored()
        {
            // The image is stored from the settings page first, so the weapp material picker
            // opened next must list it beside card.png.
            Call(page, "JSInterface.weappAddMedia", "mediaAdded", "{\"media_type\":1,\"title\":\"coupon.png\",\"groupid\":1}");
            Wait(page, "mediaAdded(");
            Call(page, "JSInterface.OpenMaterialList", "{\"appid\":\"wxa100\",\"media_type\":1,\"multiple\":0}", "weappPick");
            ChromiumWebBrowser dlg = Dialog<frmWeAppShareMaterial>();
            Call(dlg, "host.weappGetMedia", "list", "{\"media_type\":1}");
            string media = Wait(dlg, "list(");
            Assert.Contains("card.png", media);
            Assert.Contains("coupon.png", media);
            s.Ui.Run(() => Call(dlg, "host.checkMediaSend", "{\"data\":\"{\\\"title\\\":\\\"coupon.png\\\"}\"}"));
            Assert.Contains("coupon.png", Wait(page, "weappPick("));

            // Binding wxa200 here is what makes it appear in the applet chooser's link list below.
            Call(page, "JSInterface.weappBind", "{\"appid\":\"wxa200\",\"name\":\"Shop\"}");
            Wait(page, "weappBind(");
            Call(page, "JSInterface.openApplet", "x", "{\"appid\":\"wxa200\"}");
            dlg = Dialog<frmChooseApplet>();
            // The chooser is set up with account 100100 before any of its own calls are made.
            Wait(dlg, "miChat.bridge.setData({\"accountid\":100100,");
            Call(dlg, "appletbridge.wechatWxampLinkGet", "links", "{}");
            string links = Wait(dlg, "links(");
            Assert.Contains("LandaTix 小程序", links);
            Assert.Contains("wxa200", links);
            // The chooser is captured before the send, so its DialogResult and Content can still
            // be read once the send has completed.
            frmChooseApplet chooser = s.Ui.Run(() => Application.OpenForms.OfType<frmChooseApplet>().Single());
            s.Ui.Run(() => Call(dlg, "appletbridge.checkAppletSend", "{\"common_successfully\":\"{\\\"appid\\\":\\\"wxa200\\\"}\"}"));
            Assert.Equal(DialogResult.OK, s.Ui.Run(() => chooser.DialogResult));
            Assert.Contains("wxa200", chooser.Content);
        }

        [Fact]
        public void OfficialAccount_BindListTagsRemarkMassAndRules()
        {
            // A successful bind and an error payload each produce a showTip with their own text;
            // the error text ends with the message, denied.
            Call(page, "JSInterface.wechatBind", "{\"appid\":\"wx200\",\"appsecret\":\"s\",\"name\":\"Second\"}");
            Wait(page, "showTip(\"绑定微信绑定授权成功。\")");
            Call(page, "JSInterface.wechatBind", "{\"error\":{\"code\":1,\"message\":\"denied\"}}");
            Wait(page, "showTip(\"绑定微信绑定授权失败，denied\")");
            Call(page, "JSInterface.wechatGetList", "{\"callback\":\"accounts\"}");
            Assert.Contains("wx200", Wait(page, "accounts("));

            Call(page, "JSInterface.wechatAddTag", "tagAdded", "{\"name\":\"Gold\"}");
            Assert.Contains("Gold", Wait(page, "tagAdded("));
            // Both known conversations are remarked and answered with 0; a conversation that does
            // not exist is answered with 1001.
            Call(page, "JSInterface.wechatUpdByRemark", "remarked", "{\"remark\":\"key account\",\"conversations\":[\"o-wx-1\",\"o-wx-2\"]}");
            Wait(page, "remarked(0);");
            Call(page, "JSInterface.wechatUpdByRemark", "remarkedNone", "{\"remark\":\"x\",\"conversations\":[\"nobody\"]}");
            Wait(page, "remarkedNone(1001);");
            // The mass send to tag 1 must report a sent count of 2.
            Call(page, "JSInterface.wechatAddMass", "massSent", "{\"tagid\":1,\"content\":\"Sale today\"}");
            Assert.Contains("\"sent\":2", Wait(page, "massSent("));

            // The bare callback argument is passed as an identifier, so the reply is logged as a
            // callback(...) line.
            Call(page, "JSInterface.wechatAddAutoReplyRule", "callback", "{\"keyword\":\"price\",\"reply\":\"See the list\"}");
            Wait(page, "callback({\"code\":0");
            Call(page, "JSInterface.wechatLoadAutoReplyRule", "callback", "{}");
            Assert.Contains("See the list", Wait(page, "price"));
            Call(page, "JSInterface.wechatAddQrcode", "qrAdded", "{\"scene\":\"shop\"}");
            Assert.Contains("shop", Wait(page, "qrAdded("));
            Call(page, "JSInterface.wechatAddPush", "pushed", "{\"content\":\"Opening hours changed\"}");
            Assert.Contains("\"sent\":3", Wait(page, "pushed("));
            // The menu is passed as a JSON array text; the reply must be exactly success true with
            // data ok.
            Call(page, "JSInterface.setMenu", "callback", "[{\"name\":\"Shop\",\"url\":\"https://shop.example\"}]");
            Wait(page, "callback({\"success\":true,\"data\":\"ok\"})");
        }

        [Fact]
        public void MiniProgram_CommandsKeywordsMassAndQrScans()
        {
            Call(page, "JSInterface.weappAddKeyWord", "kwAdded", "{\"keyword\":\"ship\",\"reply\":\"2 days\"}");
            Wait(page, "kwAdded(");
            Call(page, "JSInterface.loadKeywordsReply", "kwList", "{}");
            Assert.Contains("2 days", Wait(page, "kwList("));
            Call(page, "JSInterface.weappAddMassSend", "{\"content\":\"New menu\"}");
            Assert.Contains("\"sent\":2", Wait(page, "weappAddMassSend("));

            Call(page, "JSInterface.weappAddQrcode", "qrAdded", "{\"name\":\"Table 1\"}");
            Assert.StartsWith("qrAdded({\"status\":0", Wait(page, "qrAdded("));
            // One scan of QR code 1 is posted straight to the server, so the scan chart must then
            // count 1.
            ServerFixture.Post("/visitor/scan", new { channel = "weapp", qrcodeid = 1 });
            Call(page, "JSInterface.weappGetQrcodeLogChart", "chart", "{}");
            Assert.Contains("\"count\":1", Wait(page, "chart("));
            // Id 9 was never created, so the delete must answer with status 1001 instead of 0.
            Call(page, "JSInterface.weappDelQrcode", "qrDel", "{\"id\":9}");
            Assert.StartsWith("qrDel({\"status\":1001", Wait(page, "qrDel("));

            // Remark and group changes on ids 1 and 2 must both show on fan 2's record, as remark
            // regular with groupid 2.
            Call(page, "JSInterface.weappUpdByRemark", "remarked", "{\"remark\":\"regular\",\"ids\":\"1,2\"}");
            Assert.StartsWith("remarked({\"status\":0", Wait(page, "remarked("));
            Call(page, "JSInterface.weappUpdateByGroupid", "grouped", "{\"groupid\":2,\"ids\":[2]}");
            Assert.StartsWith("grouped({\"status\":0", Wait(page, "grouped("));
            Call(page, "JSInterface.weappFans", "fansList", "{\"id\":2}");
            string fans = Wait(page, "fansList(");
            Assert.Contains("\"remark\":\"regular\",\"groupid\":2", fans);
        }

        [Fact]
        public void Douyin_BatchSendVideosCommentsAndKeywords()
        {
            Call(page, "JSInterface.dyAddBathSend", "{\"tagid\":1,\"content\":\"Live at 8\"}");
            // The condition reissues dyGetMass on every poll, so it holds once any getMassReply
            // line shows the batch text with a sent count of 1.
            s.Ui.WaitFor(() => { Call(page, "JSInterface.dyGetMass", "{}"); return page.ScriptLog.Any(x => x.StartsWith("getMassReply(") && x.Contains("Live at 8") && x.Contains("\"sent\":1")); }, "the batch in getMassReply");
            Call(page, "JSInterface.dyGetVideoList", "callback", "{}");
            Wait(page, "Unboxing");
            Call(page, "JSInterface.dyReplyComment", "callback", "{\"id\":1,\"content\":\"At our shop\"}");
            // The escaped quotes mean the reply carries its result as JSON inside a string,
            // holding "replied":1.
            Assert.Contains("\\\"replied\\\":1", Wait(page, "At our shop"));
            Call(page, "JSInterface.dyAddKW", "{\"keyword\":\"hi\",\"reply\":\"hello\"}");
            Assert.Contains("hello", Wait(page, "addKWReply("));
            Call(page, "JSInterface.dyUpdateFanRemark", "{\"id\":1,\"remark\":\"regular\"}");
            Assert.Contains("regular", Wait(page, "updateFanRemarkReply("));
            Call(page, "JSInterface.dyAddImgMedia", "callback", "{\"title\":\"poster.jpg\",\"groupid\":1}");
            Wait(page, "poster.jpg");
            Call(page, "JSInterface.dyGetImgMediaPaging", "callback", "{\"page\":1,\"size\":10}");
            // The total is matched in escaped form because this reply also nests its JSON inside a
            // string.
            Assert.Contains("\\\"total\\\":1", Wait(page, "getImgMediaPagingReply"));
        }

        [Fact]
        public void WeiboWeComAndWxKeFu_AccountsCommentsGroupsLinksAndRules()
        {
            Call(page, "JSInterface.weiboBind", "{\"uid\":\"wb-200\",\"name\":\"Shop weibo\"}");
            Assert.Contains("wb-200", Wait(page, "miChat_weiboSettingsBind("));
            Call(page, "JSInterface.weiboGetStatusesMentions", "mentions", "{}");
            Assert.Contains("my order is late", Wait(page, "mentions("));
            Call(page, "JSInterface.weworkGetGroups", "groups", "{}");
            Assert.Contains("Customers", Wait(page, "groups("));

            Call(page, "JSInterface.wxKeFuAddAutoReplyRule", "callback", "{\"keyword\":\"late\",\"reply\":\"Sorry\"}");
            Wait(page, "callback({\"code\":0");
            // The literal x is passed as the parameter text, quoted like any other argument.
            Call(page, "JSInterface.wxKeFuLoadAutoReplyRule", "callback", "x");
            Assert.Contains("Sorry", Wait(page, "wxKeFuLoadAutoReplyRule("));
            Call(page, "JSInterface.wxKeFuGetParameters", "callback", "x");
            Assert.Contains("welcome", Wait(page, "wxKeFuGetParameters("));
            Call(page, "JSInterface.wxKeFuQrcode", "qr", "https://kf.example/1");
            string qr = Wait(page, "qr(");
            // The image link is cut from the first http in the logged line up to the next double
            // quote. The PNG is then downloaded, and ZXing must decode it back to the exact link
            // that was passed in.
            using (var png = new System.Drawing.Bitmap(new System.IO.MemoryStream(new System.Net.WebClient().DownloadData(qr.Substring(qr.IndexOf("http"), qr.IndexOf('"', qr.IndexOf("http")) - qr.IndexOf("http"))))))
                Assert.Equal("https://kf.example/1", new ZXing.BarcodeReader().Decode(png).Text);
            Call(page, "JSInterface.wxKeFuUpdCustom", "upd", "{\"id\":1,\"name\":\"Help link\"}");
            Wait(page, "upd({\"code\":0");
            // Id 42 does not exist, so the delete must answer with code 1001.
            Call(page, "JSInterface.wxKeFuDelCustom", "del", "{\"id\":42}");
            Wait(page, "del({\"code\":1001");
        }

        [Fact]
        public void Applets_ShowTheRequestInABox()
        {
            Call(page, "JSInterface.appletsGetAppList", "{\"pf\":0,\"deviceid\":\"d1\"}");
            // Succeeds only when a message box with this exact title shows, in its single TextBox,
            // request text containing the device id d1.
            s.Ui.WaitFor(() => Application.OpenForms.OfType<MiUI.AMessageBox>().Any(f => f.Text == "查询设备的应用列表" && f.Controls.OfType<TextBox>().Single().Text.Contains("d1")), "the applets box");
        }
    }
}
