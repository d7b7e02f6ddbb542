using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.ZaldeNix;
using Xunit;

namespace TeacherSpace.Tests.Reader
{
    /// <summary>A chapter's user resources exported to the encrypted .dzip package and read back (ExportChapterUserReses, import of 备课数据).</summary>
    [Collection("LocalDB")]
    public class ChapterExportTests : LocalDatabases
    {
        public ChapterExportTests() : base("lanvoto-chapter-")
        {
            UseDatabase("source");
            new UserResourceDataAccess().Add(new[]
            {
                new UserResourceModel { ID = "r1", Tbid = "tb1", Creator = "u1", OriTreeCode = "c1", Title = "song", PageNum = 4 },
                new UserResourceModel { ID = "r2", Tbid = "tb1", Creator = "u1", OriTreeCode = "c2", Title = "other chapter" },
                new UserResourceModel { ID = "r3", Tbid = "tb1", Creator = "u2", OriTreeCode = "c1", Title = "other user" },
                new UserResourceModel { ID = "r4", Tbid = "tb2", Creator = "u1", OriTreeCode = "c1", Title = "other book" }
            });
            SQLiteHelper.SqliteConn.Insert(new TransferTextbookModel { ID = "tb1", UserId = "u1" });
        }

        /// <summary>
        /// The export dialog's worker: the view model picks the resources of the checked chapters, then the steps of
        /// ExportChapterUserResesVM.ExportBookUserReses in its order (that method reads CommonParamter, whose WPF-typed
        /// field does not load under Mono; its page FDF and resource file copies need the open PDF and are left out).
        /// </summary>
        private string Export(List<string> chapterIds, string destPath)
        {
            List<UserResourceModel> reses = new ExportChapterUserResesVM().GetExportUserReses("u1", "tb1", chapterIds);
            var pack = new PackHelper();
            var export = new ExportTbFiles();
            string cachPath = LantevanPathHelper.GetDataDir();
            string exportPath = Path.Combine(cachPath, "tb1");
            string zipFile = Path.Combine(cachPath, pack.CreatePackageName("tb1（备课数据）", ".zip"));
            ExplorerHelper.DeleteDir(exportPath);
            Assert.True(export.ExportBookStateInfo("tb1", exportPath));
            export.ExportUserResesInfo(exportPath, reses);
            pack.ZipDirectory(exportPath, zipFile);
            ExplorerHelper.DeleteDir(exportPath);
            Directory.CreateDirectory(destPath);
            string package = Path.Combine(destPath, pack.CreatePackageName("tb1（备课数据）", ".dzip"));
            pack.EncryptPackage(zipFile, package);
            ExplorerHelper.DeleteFile(zipFile);
            Assert.False(Directory.Exists(exportPath));
            return package;
        }

        [Fact]
        public void CheckedChapterResources_ReadBackFromEncryptedPackage()
        {
            string package = Export(new List<string> { "c1" }, Path.Combine(mDir, "out"));

            var pack = new PackHelper();
            string zipFile = Path.Combine(mDir, "read.zip");
            string dir = Path.Combine(mDir, "read");
            Assert.ThrowsAny<Exception>(() => pack.UnZipFile(package, dir));
            pack.DecryptPackage(package, zipFile);
            pack.UnZipFile(zipFile, dir);

            Assert.True(File.Exists(Path.Combine(dir, pack.BookStateJson)));
            var reses = new ImportUserResesFiles("tb1", string.Empty, dir, dir).GetPackUserResourcesInfo(Path.Combine(dir, pack.UserResourcesJson));
            var res = Assert.Single(reses);
            Assert.Equal("r1", res.ID);
            Assert.Equal("song", res.Title);
            Assert.Equal(4, res.PageNum);
        }

        [Fact]
        public void ImportJob_StoresPackageResourcesForTheReader()
        {
            string package = Export(new List<string> { "c1", "c2" }, Path.Combine(mDir, "out"));
            UseDatabase("target");
            var added = new List<string>();
            var import = new ImportUserResesManager { AddUserResCallBack = (res, checkIsExist) => added.Add(res.ID) };

            // Under Mono the job stops after this step (its bookmark import reads CommonParamter) and logs it.
            import.ImportBookUserRes(package, "tb1", "u1");

            Assert.Equal(new[] { "r1", "r2" }, added.OrderBy(id => id));
            var stored = new ExportChapterUserResesVM().GetExportUserReses("u1", "tb1", new List<string> { "c2" });
            Assert.Equal("other chapter", Assert.Single(stored).Title);
            Assert.Equal(new[] { Path.GetFileName(package) }, Directory.GetFileSystemEntries(Path.Combine(mDir, "out")).Select(Path.GetFileName));
        }
    }
}
