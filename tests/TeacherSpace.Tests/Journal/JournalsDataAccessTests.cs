using System;
using System.IO;
using System.Linq;
using lanvoto.dao;
using lanvoto.journal.Common;
using Newtonsoft.Json.Linq;
using SELMELIO.Data.Config;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.Journal
{
    /// <summary>The journal rows of the local database through JournalsDataAccess, each test on a fresh database.</summary>
    [Collection("LocalDB")]
    public class JournalsDataAccessTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "journal-db-" + Guid.NewGuid().ToString("N"));
        private readonly JournalsDataAccess mDa = new JournalsDataAccess();

        public JournalsDataAccessTests()
        {
            SQLiteHelper.DataDirectory = mDir;
            AppConfig.Instance.LibDataFolder = Path.Combine(mDir, "journals");
        }

        public void Dispose()
        {
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void JournalList_WrittenInBatchesAndReadBack()
        {
            var list = new JournalModelList(Enumerable.Range(0, 123).Select(i => new JournalModel { ID = "j" + i, State = i }));
            mDa.InsertJournalModeList(list);
            // written again: rows with the same ID are replaced, not doubled
            mDa.InsertJournalModeList(list);

            JournalModelList read = mDa.GetAllJournalsInfo();
            Assert.Equal(123, read.Count);
            Assert.Equal(122, read.Single(j => j.ID == "j122").State);
        }

        [Fact]
        public void SaveJournal_WritesJsonCopy_KeepsRowOnlyForTextBooks()
        {
            mDa.SaveJournal(new JournalModel { ID = "a", SavePath = "http://127.0.0.1/j/", Type = (int)eBookCategory.BookCat_Text });

            Assert.True(mDa.CheckBookExistByID("a"));
            Assert.Equal("http://127.0.0.1/j/a/", mDa.GetJournalsInfoByID("a").ResourceUrl);
            string json = Path.Combine(AppConfig.Instance.LibDataFolder, "static", "a", JournalJsonNameEnum.JournalJsonName);
            Assert.Equal("http://127.0.0.1/j/a/", (string)JObject.Parse(File.ReadAllText(json))["ResourceUrl"]);

            mDa.SaveJournal(new JournalModel { ID = "a", Type = 1 }, false);
            Assert.False(mDa.CheckBookExistByID("a"));
        }

        [Fact]
        public void StateAndId_Changes()
        {
            mDa.InsertJournalsInfo(new JournalModel { ID = "a", State = 1 });
            mDa.InsertJournalsInfo(new JournalModel { ID = "b", State = 1 });

            mDa.UpdateStateByID(3, "a");
            Assert.Equal(3, mDa.GetStateByID("a"));
            Assert.Equal(0, mDa.GetStateByID("none"));

            mDa.ResetJournalID("a", "c");
            Assert.Null(mDa.GetJournalsInfoByID("a"));
            Assert.Equal(3, mDa.GetJournalsInfoByID("c").State);

            mDa.UpdateJournalsAllInfo(new JournalModel { ID = "c", State = 5, SavePath = "p" });
            Assert.Equal("p", mDa.GetJournalsInfoByID("c").SavePath);

            mDa.DeleteLocalJournals("c");
            Assert.Equal(new[] { "b" }, mDa.GetAllJournalsInfo().Select(j => j.ID));
            mDa.DeleteLocalJournalsAll();
            Assert.Empty(mDa.GetAllJournalsInfo());
        }
    }
}
