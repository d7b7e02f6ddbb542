using System;
using System.Linq;
using System.Threading;
using lanvoto.reader.ViewModel;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using Xunit;

namespace TeacherSpace.Tests.Reader
{
    /// <summary>The reader's cloud sync of bookmarks (BaseBookReader.SysncBook) against a local server.</summary>
    [Collection("LocalDB")]
    public class BookmarkSyncTests : LocalDatabases
    {
        public BookmarkSyncTests() : base("bookmark-sync-")
        {
            UseDatabase("db");
        }

        public override void Dispose()
        {
            ConfigHelper.WebServerUrl = null;
            base.Dispose();
        }

        /// <summary>
        /// GettSyncRes → TransferListDataAccess.GetSyncBookData; with UploadFlg set, SysBookmarkData hands the bookmark
        /// file to UpLoadHelper (here its upload with the user's resource path given, since the user lookup reads
        /// CommonParamter, whose WPF-typed field does not load under Mono).
        /// </summary>
        [Fact]
        public void BookmarkOnlyLocal_IsUploaded()
        {
            // the cloud has no user resources and no bookmark file
            using (var server = new TestServer(r => r.Method == "POST" ? TestServer.Ok(null) : r.Path == "/resource/user/list.json" ? "{\"Result\":\"110\"}" : null))
            {
                ConfigHelper.WebServerUrl = server.Url;
                new BookmarkDataAccess().InsertBookMarks(new[]
                {
                    new BookMarkModel { ID = "tb1p5", TbID = "tb1", UsreID = "u1", FileName = "5", PageNum = 5, MarkName = "five", LastModifyTime = "2024-01-01 00:00:00" }
                });
                string folder = "/my_cloud/org/u1/sys/annot/tb1";

                BookmarkTransferModel bookmark = new TransferListDataAccess().GetSyncBookData(folder, "u1", "tb1").Item6;

                Assert.True(bookmark.UploadFlg);
                new UpLoadHelper().UpLoadFile("studydisk/u1/" + bookmark.UrlFloder, bookmark.BookmarkJsonFilePath, new UserResourceModel());
                TestServer.Request upload = null;
                for (int i = 0; i < 100 && upload == null; i++)
                {
                    Thread.Sleep(100);
                    upload = server.Requests.FirstOrDefault(r => r.Method == "POST");
                }
                Assert.NotNull(upload);
                Assert.Equal("/file/upload.json", upload.Path);
                Assert.Contains("name=TextBookmarkList.json", upload.Query);
                Assert.Contains("path=" + Uri.EscapeDataString("studydisk/u1/" + folder), upload.Query);
                Assert.Contains("\"tb1p5\"", upload.Body);
            }
        }

        /// <summary>A cloud bookmark file that cannot be read is not taken for an empty one, so the local list is not uploaded over it.</summary>
        [Fact]
        public void UnreadableCloudBookmarks_AreNotOverwritten()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("/TextBookmarkList.json") ? "<html>busy</html>" : null))
            {
                ConfigHelper.WebServerUrl = server.Url;
                new BookmarkDataAccess().InsertBookMarks(new[]
                {
                    new BookMarkModel { ID = "tb1p5", TbID = "tb1", UsreID = "u1", FileName = "5", PageNum = 5, MarkName = "five", LastModifyTime = "2024-01-01 00:00:00" }
                });

                BookmarkTransferModel bookmark = new TransferListDataAccess().GetSyncBookmarkData("/my_cloud/org/u1/sys/annot/tb1", "tb1", "u1");

                Assert.True(server.Requests.Any(r => r.Path.EndsWith("/TextBookmarkList.json")));
                Assert.Null(bookmark);
            }
        }
    }
}
