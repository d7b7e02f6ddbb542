using System;
using System.IO;
using lanvoto.core.ConstVar;
using lanvoto.core.HttpModel.Response;
using lanvoto.core.Service;
using lanvoto.core.Service.BLL;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.Core
{
    /// <summary>The reader window's chapter data: resources and lessons from the chapter info service, the book name from the local database.</summary>
    public class ChapterResourcesTests : IDisposable
    {
        private readonly string mDir;
        private readonly string mOldCasUrl = ViewVar.CasBaseURL;

        public ChapterResourcesTests()
        {
            mDir = Path.Combine(Path.GetTempPath(), "core-chapter-" + Guid.NewGuid().ToString("N"));
            SQLiteHelper.DataDirectory = mDir;
        }

        public void Dispose()
        {
            ViewVar.CasBaseURL = mOldCasUrl;
            SQLiteHelper.Close();
            if (Directory.Exists(mDir))
            {
                Directory.Delete(mDir, true);
            }
        }

        [Fact]
        public void ChapterResourcesAreReadByKindFromTheService()
        {
            const string answer = "{\"data\":{\"bookType\":2,\"voice\":[{\"id\":\"v1\",\"name\":\"朗读\",\"url\":\"http://127.0.0.1/v1\"}],"
                + "\"video\":[],\"covertext\":[{\"id\":\"c1\",\"name\":\"课文\"}],\"link\":[],\"gene\":[]}}";
            using (var server = new TestServer(r => r.Path.EndsWith("getChapterInfoResourceV3") ? answer : null))
            {
                ViewVar.CasBaseURL = server.Url;
                var res = CasBLL.GetChapterInfoResourceV3(new ChapterInfoV3Param { chapter_id = "ch 7", get_classs = 1, get_phase = 1 });

                Assert.Equal(2, res.data.bookType);
                Assert.Equal("http://127.0.0.1/v1", Assert.Single(res.data.voice).url);
                Assert.Equal("c1", Assert.Single(res.data.covertext).id);
                Assert.Empty(res.data.video);
                Assert.Equal("?chapter_id=ch%207&get_classs=1&get_phase=1", Assert.Single(server.Requests).Query);
            }
        }

        [Fact]
        public void NoServiceGivesNoResources()
        {
            ViewVar.CasBaseURL = TestServer.FreeUrl();
            var res = CasBLL.GetChapterInfoResourceV3(new ChapterInfoV3Param { chapter_id = "c" });

            Assert.Empty(res.data.voice);
            Assert.Empty(res.data.gene);
        }

        [Fact]
        public void LessonsOfTheLeftMenuCarryTheirNames()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("jqueryLeftMenu.getBookLeft")
                ? "{\"ChapterMessageArray\":[{\"ChapterID\":\"l1\",\"chapter_name\":\"第一课\"}]}" : null))
            {
                ViewVar.CasBaseURL = server.Url;
                var refresh = new MyChapterRefresh();
                refresh.LoadMyChapterRefresh("jqueryLeftMenu.getBookLeft", "ch1", "0", "0");

                var lesson = Assert.Single(refresh.returnChapters.ChapterMessageArray);
                Assert.Equal("第一课", lesson.ChapterName);
                Assert.Equal("?chapterId=ch1&arg1=0&arg2=0", Assert.Single(server.Requests).Query);
            }
        }

        [Fact]
        public void BookNameOfAChapterComesFromTheLocalDatabase()
        {
            var conn = SQLiteHelper.SqliteConn;
            conn.Insert(new TextbookModel { TextbookId = "b1", BookName = "语文七上" });
            conn.Insert(new TextbookModel { TextbookId = "b2", BookName = "别人的书" });
            conn.Insert(new ChaptersModel { ID = "1", ChapterId = "ch1", TbId = "b2", UserId = "other" });
            conn.Insert(new ChaptersModel { ID = "2", ChapterId = "ch1", TbId = "b1", UserId = "u1" });

            Assert.Equal("语文七上", GlobalConfig.DataText.GetGetBookKnowLedge(DataText.DataTextLocal, "u1", "ch1").data.book_name);
            Assert.Null(GlobalConfig.DataText.GetGetBookKnowLedge(DataText.DataTextLocal, "u1", "none").data);
            Assert.Null(GlobalConfig.DataText.GetGetBookKnowLedge("server", "u1", "ch1").data);
        }
    }
}
