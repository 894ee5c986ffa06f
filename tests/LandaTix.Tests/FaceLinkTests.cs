/*
 * Checks custom faces, stickers and recent image-text links against the local database and
 * ServerFixture. Each action is a JSCSharp call, and calls that open a file picker go through
 * CallAndPick. Rows reads the tables directly through MySqlHelper to confirm what was kept or
 * removed. Random file contents and titles keep each run's rows apart from those of earlier runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Custom faces and recent image-text links: kept in the MySQL database (MariaDB, started by
    /// .ci/run), faces and stickers uploaded to the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class FaceLinkTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>The call typed into the page's input line (run on the UI thread, as the line's Call button does), then the file picked.</summary>
        private void CallAndPick(string call, string file)
        {
            s.Ui.Post(() => s.Page.CallFromPage(call));
            s.PickFile(file);
        }

        /// <summary>
        /// Passes value as the query's one parameter, keyed "v", and lists the rows read as T.
        /// </summary>
        private static List<T> Rows<T>(string sql, object value)
        {
            return new MySqlHelper().Find<T>(sql, new Dictionary<string, object> { { "v", value } }).ToList();
        }

        [Fact]
        public void CustomFaces_AddUploadsAndKeeps_LoadShows_DeleteRemoves_StickerUploads()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif");
            // Random bytes give a file whose hash no earlier run has stored.
            File.WriteAllBytes(file, Guid.NewGuid().ToByteArray());
            string id;
            // The face id is expected to be the lowercase hex MD5 of the file's bytes, computed
            // here to find the row and the URLs.
            using (var md5 = MD5.Create()) id = string.Concat(md5.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));

            CallAndPick("JSCSharp.addCustomFace(callback)", file);
            s.WaitScript("\\\"ID\\\":\\\"" + id + "\\\"", "callback(");
            Assert.Single(Rows<CustomFaceModel>("select * From Chat_CustomFace Where ID={0}", id));
            // Picking the same file again is refused, because the id comes from the content.
            CallAndPick("JSCSharp.addCustomFace(callback)", file);
            s.WaitScript("表情已存在！", "callback(");

            s.Page.CallFromPage("JSCSharp.loadCustomFace(callback)");
            s.WaitScript("http://127.0.0.1:8080/Store/Face/" + id + ".gif", "callback(");
            // Loading also leaves a byte-for-byte copy of the file in the face cache folder.
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Config.CacheFileDir + "\\Face\\" + id + ".gif"));

            s.Page.CallFromPage("JSCSharp.deleteCustomFace(callback,\"" + id + "\")");
            s.WaitScript("callback(\"" + id + "\")");
            Assert.Empty(Rows<CustomFaceModel>("select * From Chat_CustomFace Where ID={0}", id));

            CallAndPick("JSCSharp.UploadStiker(1,1,callback)", file);
            // The sticker callback holds a file URL from ServerFixture and ends with 0.
            Assert.EndsWith(",0)", s.WaitScript("http://127.0.0.1:8080/files/", "callback("));
        }

        [Fact]
        public void ImgTxtLinks_AddKeepsOneCopy_LoadLists_DeleteRemoves()
        {
            string title = "A " + Guid.NewGuid().ToString("N");
            var link = new { img1 = new { url = "http://127.0.0.1:8080/a.png", title = title, link = "http://example.com/a" }, imgs = new { url = "http://127.0.0.1:8080/b.png", title = "B", link = "http://example.com/b" } };
            // Serialised twice: the link becomes a JSON string, then a JS string literal inside
            // the call.
            string call = "JSCSharp.addImgTxtLink(callback," + JsonConvert.SerializeObject(JsonConvert.SerializeObject(link)) + ")";
            s.Page.CallFromPage(call);
            // The same link is sent twice, yet the table must hold exactly one row for the title;
            // Single checks this and yields its ID.
            s.Page.CallFromPage(call);
            int id = Assert.Single(Rows<ImgTxtLinkContentModel>("select * From Chat_RecentlyImgTxtLink Where img1Title={0}", title)).ID;

            s.Page.CallFromPage("JSCSharp.loadImgTxtLink(callback)");
            // The loaded list embeds each link with its ID written after the second image.
            Assert.Contains("\\\"title\\\":\\\"B\\\",\\\"link\\\":\\\"http://example.com/b\\\"},\\\"ID\\\":" + id, s.WaitScript(title, "callback("));

            s.Page.CallFromPage("JSCSharp.deleteImgTxtLink(callback,\"" + id + "\")");
            s.WaitScript("callback(\"" + id + "\")");
            Assert.Empty(Rows<ImgTxtLinkContentModel>("select * From Chat_RecentlyImgTxtLink Where img1Title={0}", title));
        }
    }
}
