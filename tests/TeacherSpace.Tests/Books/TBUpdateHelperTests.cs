using System;
using System.IO;
using System.Linq;
using lanvoto.books.Common;
using SELMELIO.SelvaRa.Common;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.Books
{
    /// <summary>The plug-in's update check (BookResourceChecker) asks TBUpdateHelper which chapters of the shelf's books changed.</summary>
    [Collection("LocalDB")]
    public class TBUpdateHelperTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "lanvoto-update-" + Guid.NewGuid().ToString("N"));

        public TBUpdateHelperTests()
        {
            SQLiteHelper.DataDirectory = mDir;
            SQLiteHelper.SqliteConn.Insert(new TransferTextbookModel { ID = "tb1", TextBookId = "tb1", UserID = "u1" });
            SQLiteHelper.SqliteConn.Insert(new TransferTextbookModel { ID = "tb2", TextBookId = "tb2", UserID = "u1" });
        }

        public void Dispose()
        {
            ConfigHelper.WebServerUrl = null;
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void ChangedChaptersOfBooksWithUpdates_ByBook()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("check_chapter_update.json")
                ? "{\"errno\":0,\"results\":[{\"tbid\":\"tb1\",\"lstChptUpdateInfo\":[\"c2\"]},{\"tbid\":\"tb2\",\"lstChptUpdateInfo\":[]}]}"
                : "{\"errno\":0,\"results\":[{\"tbid\":\"tb1\",\"bookList\":[{\"chptid\":\"c1\"},{\"chptid\":\"c2\",\"bIsUpdateOriginChap\":true},{\"chptid\":\"c3\",\"bIsUpdateOriginChap\":true}]}]}"))
            {
                ConfigHelper.WebServerUrl = server.Url;

                var chapters = TBUpdateHelper.GetDownloadChapterId(new[] { "tb1", "tb2" }.ToList());

                Assert.Equal("c2,c3", Assert.Single(chapters, c => c.Key == "tb1").Value);
                Assert.Single(chapters);
                Assert.Contains("tbids=tb1", server.Requests.Last().Body);
            }
        }

        [Fact]
        public void NoAnswerOrNoChangedChapters_Null()
        {
            using (var server = new TestServer(r => "{\"errno\":0,\"results\":[{\"tbid\":\"tb1\",\"lstChptUpdateInfo\":[]}]}"))
            {
                ConfigHelper.WebServerUrl = server.Url;
                Assert.Null(TBUpdateHelper.GetDownloadChapterId(new[] { "tb1" }.ToList()));
                Assert.Single(server.Requests);
            }
            ConfigHelper.WebServerUrl = TestServer.FreeUrl();
            Assert.Null(TBUpdateHelper.GetDownloadChapterId(new[] { "tb1" }.ToList()));
        }
    }
}
