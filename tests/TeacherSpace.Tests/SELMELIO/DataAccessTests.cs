using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.SELMELIO
{
    /// <summary>Local database reads and writes through the data-access classes, each test on a fresh database file.</summary>
    [Collection("LocalDB")]
    public class DataAccessTests : IDisposable
    {
        private readonly string mDir;

        public DataAccessTests()
        {
            mDir = Path.Combine(Path.GetTempPath(), "selmelio-db-" + Guid.NewGuid().ToString("N"));
            SQLiteHelper.DataDirectory = mDir;
        }

        public void Dispose()
        {
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void UserResources_InsertFindUpdateDelete()
        {
            var da = new UserResourceDataAccess();
            da.InsertUserResurce(new UserResourceModel { ID = "r1", Creator = "u1", Tbid = "tb1", Title = "old", PvtbizType = "1", PageNum = 3 });
            da.InsertUserResurce(new UserResourceModel { ID = "r2", Creator = "u1", Tbid = "tb1", Title = "file", PvtbizType = "0" });

            da.UpdateResTitle("r1", "new", "2024-01-02 03:04:05", true);

            var note = da.GetUserResourcesById("r1");
            Assert.Equal("new", note.Title);
            Assert.Equal("2024-01-02 03:04:05", note.ModifyTime);
            Assert.Equal(3, note.PageNum);
            Assert.Equal(new[] { "r1" }, da.GetAllNotesByTbIdAndUserID("tb1", "u1", "1").Select(r => r.ID));
            Assert.Equal(2, da.GetAllUserResourcesByTbIdAndUserID("tb1", "u1").Count);

            da.TrueDelUserResources("r1");
            Assert.Null(da.GetUserResourcesById("r1"));
            Assert.Equal(1, da.GetUserResByCreatedID("u1"));
        }

        [Fact]
        public void Bookmarks_DeleteFlagHidesBookmark()
        {
            var da = new BookmarkDataAccess();
            da.InsertBookMarks(new[]
            {
                new BookMarkModel { ID = "tb1p5", TbID = "tb1", UsreID = "u1", FileName = "5", PageNum = 5, MarkName = "five" },
                new BookMarkModel { ID = "tb1p9", TbID = "tb1", UsreID = "u1", FileName = "9", PageNum = 9, MarkName = "nine" }
            });

            da.UpdateBookmarkDelFlg("tb1p5", 1, "2024-01-01 00:00:00");

            Assert.Equal(new[] { "nine" }, da.GetBookMarkByTbid("tb1", "u1", 0).Select(b => b.MarkName));
            Assert.Equal(2, da.GetBookMarkByTbid("tb1", "u1").Count);
            da.DelBookMarks("tb1", "u1");
            Assert.Empty(da.GetBookMarkByTbid("tb1", "u1"));
        }

        [Fact]
        public void Chapters_PageNumFindsInnermostChapter()
        {
            var da = new ChaptersDataAccess();
            da.AddChapters(new ChaptersModelList
            {
                new ChaptersModel { ID = "c1", TbId = "tb1", Name = "Unit 1", StartIndex = "1", EndIndex = "20", IORDER = 1 },
                new ChaptersModel { ID = "c1.1", TbId = "tb1", PId = "c1", Name = "Lesson 1", StartIndex = "3", EndIndex = "8", IORDER = 2 }
            });

            Assert.Equal("c1.1", da.GetChaptersByPageNum("tb1", 5).ID);
            Assert.Equal("c1", da.GetChaptersByPageNum("tb1", 15).ID);
            Assert.Null(da.GetChaptersByPageNum("tb1", 30));
            Assert.Equal(new[] { "c1", "c1.1" }, da.GetChaptersByTbId("tb1").Select(c => c.ID));
            Assert.Equal(2, da.GetTbSectionList("tb1").Rows.Count);
        }

        [Fact]
        public void TransferTextbooks_ShelfAndFinishedDownloads()
        {
            var da = new TransferTextBookDataAccess();
            da.UpdateTB(new TransferTextbookModel { ID = "tb1", TBId = "tb1", UserID = "u1", Name = "Maths", TransProgress = 100 });
            da.UpdateTB(new TransferTextbookModel { ID = "tb2", TBId = "tb2", UserID = "u1", Name = "Music", TransProgress = 40 });
            da.UpdateTB(new TransferTextbookModel { ID = "tb2", TBId = "tb2", UserID = "u1", Name = "Music", TransProgress = 60 });

            Assert.Equal(60, da.GetTBsByTbId("tb2").TransProgress);
            Assert.Equal(2, da.GetMyTextBooks().Count);
            Assert.Equal(new[] { "tb1" }, da.GetUserDownloadedFinishTextbooks("u1").Select(t => t.ID));

            da.AddDownloadRecord("tb1", "3", "2024-05-06", "[x](y)[z]");
            DataTable record = da.GetDownloadRecord("tb1");
            Assert.Equal("3", record.Rows[0]["STATE"].ToString());
            Assert.Equal("[x](y)[z]", da.GetMyBookRecord("tb1").ClassCategory);
        }

        [Fact]
        public void DBHelper_RunsNamedParameterSql()
        {
            using (var conn = DBHelper.GetDBConnect("DataBase.db"))
            {
                DBHelper.ExecuteNonQuery(conn, CommandType.Text, "CREATE TABLE T_downFileData (FI_requestUrl varchar, FI_downedFileSize integer)");
                int inserted = DBHelper.ExecuteNonQuery(conn, CommandType.Text,
                    "INSERT INTO T_downFileData (FI_requestUrl, FI_downedFileSize) VALUES (@url, @size)",
                    new SQLiteParameter("@url", "http://127.0.0.1/a.zip"), new SQLiteParameter("@size", 1234L));

                Assert.Equal(1, inserted);
                Assert.Equal(1234L, DBHelper.ExecuteReader<long>(conn, CommandType.Text,
                    "SELECT FI_downedFileSize FROM T_downFileData WHERE FI_requestUrl = @url", new SQLiteParameter("@url", "http://127.0.0.1/a.zip")));
                List<int> sizes = (from IDataReader row in DBHelper.ExecuteReader(conn, CommandType.Text, "SELECT FI_downedFileSize FROM T_downFileData")
                                   select row["FI_downedFileSize"].ConvertTo<int>()).ToList();
                Assert.Equal(new[] { 1234 }, sizes);
            }
        }

        [Fact]
        public void AuditModels_QueriedByPageColumn()
        {
            var conn = SQLiteHelper.SqliteConn;
            conn.Insert(new AuditModel { ObjectId = "res1", ObjectType = 0, TbId = "tb1", PageNum = 4, Title = "a" });
            conn.Insert(new AuditModel { ObjectId = "tb1", ObjectType = 1, TbId = "tb1", PageNum = 4, Title = "book" });

            var onPage = conn.Query<AuditModel>("SELECT * FROM " + AuditModel.TableName + " WHERE TbId = ? and ObjectType<>1 AND page_num = ?", "tb1", 4);
            Assert.Equal(new[] { "res1" }, onPage.Select(a => a.ObjectId));

            onPage[0].State = 2;
            conn.Update(onPage[0]);
            Assert.Equal(2, conn.FindWithQuery<AuditModel>("SELECT * FROM " + AuditModel.TableName + " WHERE ObjectId = ? and ObjectType = ?", "res1", 0).State);
        }
    }
}
