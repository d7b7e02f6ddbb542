using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lanvoto.transfer.Common;
using SELMELIO.Common;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.ZaldeNix;
using Xunit;

namespace TeacherSpace.Tests.Books
{
    /// <summary>
    /// A downloaded textbook (shelf row, book rows, files in its resource folder) exported by ExportHelper to a ".tb"
    /// package and imported back by ImportHelper (lanvoto.utility's ImportTbManager) onto the shelf of another database.
    /// </summary>
    [Collection("LocalDB")]
    public class ExportBookTests : LocalDatabases
    {
        public ExportBookTests() : base("lanvoto-export-")
        {
        }

        public override void Dispose()
        {
            ExportHelper.Instance.SetProcessCallback = null;
            ExportHelper.Instance.CancelExportBookCallBack = null;
            base.Dispose();
        }

        /// <summary>What a download leaves: the book's rows and its files under the shelf row's TbResRootPath.</summary>
        private string DownloadedBook(int progress)
        {
            UseDatabase("source");
            string bookDir = Path.Combine(mDir, "books", "tb1");
            Directory.CreateDirectory(Path.Combine(bookDir, "c1"));
            File.WriteAllText(Path.Combine(bookDir, "c1", "page1.png"), "page one");
            File.WriteAllText(Path.Combine(bookDir, "cover.png"), "cover");
            new TextbooksDataAccess().Add("tb1", "cover.png", 2, "Maths 1", "M1");
            new ChaptersDataAccess().Add(new ChapterModel { ChapterId = "c1", TextbookId = "tb1", ChapterName = "Unit 1", StartIndex = "1", EndIndex = "9" });
            new ResourcesDataAccess().Add(new ResourceInfoModel { ResId = "r1", TextbookId = "tb1", ChapterId = "c1", UnitId = "u1", PageNum = 4, Name = "song" });
            SQLiteHelper.SqliteConn.Insert(new TransferTextbookModel
            {
                ID = "tb1", TBId = "tb1", UserID = "user7", UserId = "user7", Name = "Maths 1", TbResRootPath = bookDir,
                TransProgress = progress, State = progress == 100 ? (int)TransferState.Finished : (int)TransferState.Downloading
            });
            return Path.Combine(mDir, "export");
        }

        [Fact]
        public void DownloadedBook_ExportsToPackage_ImportsBackOntoShelf()
        {
            string exportDir = DownloadedBook(100);
            var progress = new List<int>();
            ExportHelper.Instance.SetProcessCallback = (id, value) => progress.Add(value);

            Assert.True(ExportHelper.Instance.ExportBook(new TextbookModel { TextbookId = "tb1" }, exportDir));

            string package = Path.Combine(exportDir, "tb1.tb");
            Assert.True(File.Exists(package));
            Assert.False(Directory.Exists(Path.Combine(exportDir, "tb1")));
            Assert.Equal(0, progress.First());
            Assert.Equal(100, progress.Last());

            UseDatabase("target");
            AppGlobal.CurrUserId = "user7"; // the importing user, signed in
            ImportHelper.Instance.InportBook(new[] { package });

            TransferTextbookModel shelved = new TransferTextBookDataAccess().GetMyTextBooks().Single();
            Assert.Equal("tb1", shelved.ID);
            Assert.Equal("user7", shelved.UserID);
            Assert.Equal(100, shelved.TransProgress);
            Assert.Equal("page one", File.ReadAllText(Path.Combine(shelved.TbResRootPath, "c1", "page1.png")));
            Assert.Equal("page one", File.ReadAllText(Path.Combine(LantevanPathHelper.GetDataDir(), "Lantevan", "Textbooks", "tb1", "c1", "page1.png")));
            Assert.Equal("Maths 1", new TextbooksDataAccess().GetModel("tb1").BookName);
            Assert.True(new ChaptersDataAccess().IsExistCapterByChapterId("c1", "tb1"));
            Assert.True(new ResourcesDataAccess().IsExistReourcesByResId("r1"));
        }

        [Fact]
        public void BookSize_CountsFilesOfCheckedChapters()
        {
            DownloadedBook(100);
            var book = new TransferTextbookModel
            {
                ID = "tb1",
                ChapterModelList = new ChaptersModelList
                {
                    new ChaptersModel { ChapterCheck = true, ChapterModel = new TransferChapterModel { ChapterId = "c1", ChapterTitle = "Unit 1" } },
                    new ChaptersModel { ChapterCheck = true, ChapterModel = new TransferChapterModel { ChapterId = "tb1" } }
                }
            };

            Assert.Equal("page one".Length, ExportHelper.Instance.GetBookSize(book));
        }

        [Fact]
        public void BookNotFullyDownloaded_IsNotExported()
        {
            string exportDir = DownloadedBook(40);

            Assert.False(ExportHelper.Instance.ExportBook(new TextbookModel { TextbookId = "tb1" }, exportDir));

            Assert.False(File.Exists(Path.Combine(exportDir, "tb1.tb")));
        }

        [Fact]
        public void CancelledExport_LeavesNoPackage()
        {
            string exportDir = DownloadedBook(100);
            var asked = new List<string>();
            ExportHelper.Instance.CancelExportBookCallBack = id => { asked.Add(id); return true; };

            Assert.False(ExportHelper.Instance.ExportBook(new TextbookModel { TextbookId = "tb1" }, exportDir));

            Assert.Contains("tb1", asked);
            Assert.False(File.Exists(Path.Combine(exportDir, "tb1.tb")));
            Assert.False(Directory.Exists(Path.Combine(exportDir, "tb1")));
        }
    }
}
