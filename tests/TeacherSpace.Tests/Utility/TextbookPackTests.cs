using System;
using System.IO;
using System.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.PackPorts;
using Xunit;

namespace TeacherSpace.Tests.Utility
{
    /// <summary>A textbook exported to a pack folder (ExportTbFiles) and imported into another database (ImportTbFiles).</summary>
    [Collection("LocalDB")]
    public class TextbookPackTests : LocalDatabases
    {
        public TextbookPackTests() : base("lanvoto-pack-")
        {
        }

        [Fact]
        public void ExportedTextbook_ImportsBack()
        {
            UseDatabase("source");
            new TextbooksDataAccess().Add("tb1", "cover.png", 2, "Maths 1", "M1");
            new ChaptersDataAccess().Add(new ChapterModel { ChapterId = "c1", TextbookId = "tb1", ChapterName = "Unit 1", StartIndex = "1", EndIndex = "9" });
            new ResourcesDataAccess().Add(new ResourceInfoModel { ResId = "r1", TextbookId = "tb1", ChapterId = "c1", UnitId = "u1", PageNum = 4, Name = "song" });
            SQLiteHelper.SqliteConn.Insert(new TransferTextbookModel { ID = "tb1", UserId = "user7" });
            string packDir = Path.Combine(mDir, "pack");

            Assert.True(new ExportTbFiles().ExportBookFiles("tb1", packDir));

            UseDatabase("target");
            var import = new ImportTbFiles();
            Assert.True(import.InitData(Path.Combine(packDir, new PackHelper().ToolJsonFName)));
            Assert.Equal("tb1", import.TextBookId);
            Assert.Equal("user7", import.UserId);
            Assert.True(import.CheckContainRes(new PackHelper(packDir).BookStateJsonFile));
            bool containsRes = false;

            Assert.True(import.ImportBookStateInfo(new PackHelper(packDir).BookStateJsonFile, ref containsRes));

            Assert.True(containsRes);
            Assert.Equal("Maths 1", new TextbooksDataAccess().GetModel("tb1").BookName);
            Assert.True(new ChaptersDataAccess().IsExistCapterByChapterId("c1", "tb1"));
            Assert.True(new ResourcesDataAccess().IsExistReourcesByResId("r1"));
            var res = SQLiteHelper.SqliteConn.Query<ResourceInfoModel>("SELECT * FROM ResourceInfo WHERE ResId = ?", "r1").Single();
            Assert.Equal("c1", res.ChapterId);
            Assert.Equal(4, res.PageNum);
        }

        [Fact]
        public void FolderWithoutBook_IsNoTextbookPack()
        {
            Directory.CreateDirectory(mDir);
            Assert.False(new ImportTbFiles().InitData(Path.Combine(mDir, "book.json")));
        }
    }
}
