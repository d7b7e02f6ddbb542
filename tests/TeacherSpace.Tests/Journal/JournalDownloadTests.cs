using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using lanvoto.journal.DAO;
using lanvoto.journal.MyTextbook;
using lanvoto.journal.Transfer.DownloadOper;
using SELMELIO.Data;
using SELMELIO.Data.Config;
using SELMELIO.Download;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using Xunit;

namespace TeacherSpace.Tests.Journal
{
    /// <summary>A journal download (pause, resume, cancel) through DownloadManager, TBsDownloadManager and TransFileList from a local server.</summary>
    [Collection("LocalDB")]
    public class JournalDownloadTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "journal-dl-" + Guid.NewGuid().ToString("N"));

        public JournalDownloadTests()
        {
            SQLiteHelper.DataDirectory = mDir;
            AppConfig.Instance.LibDataFolder = Path.Combine(mDir, "journals");
        }

        public void Dispose()
        {
            // the queue's workers end within a second
            Singleton.Get<DownloadQueueOper>().Files.IsAbort = true;
            SQLiteHelper.Close();
        }

        [Fact]
        public void Download_PausedResumed_FetchesCoverAndBook_MarksJournalFinished_CancelDropsRecords()
        {
            using (var server = new TestServer(r => r.Path == "/files/cover.png" ? "COVER" : r.Path == "/files/book.sdf" ? "BOOK" : null))
            {
                var journal = new TransferJournalModel
                {
                    GUID = "g1",
                    ReportID = "r1",
                    Name = "Journal 1",
                    Img = server.Url + "files/cover.png",
                    ImageUrl = server.Url + "files/cover.png",
                    BookUrl = server.Url + "files/book.sdf"
                };
                TransferJournalData data = DataService.Instance.CreateTransferJournalData("g1", "r1", GlobalConfig.LIB_RES_FLAG.ELET);
                Assert.Equal(JournalState.Online, data._JournalState);
                data.Model = journal;
                journal.Data = data;

                DownloadManager.Instance.Add("g1", string.Empty, string.Empty, true);
                // paused before the queue's workers (they wake each second) reach the files
                DownloadManager.Instance.Pause("g1");
                Thread.Sleep(2500);
                Assert.Empty(server.Requests);
                Assert.False(data.IsCompleted);

                DownloadManager.Instance.Resume("g1");
                var watch = Stopwatch.StartNew();
                while (!data.IsCompleted && watch.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Thread.Sleep(100);
                }
                Assert.True(data.IsCompleted);
                Assert.Equal(JournalState.PlayByLocal, data._JournalState);
                Assert.Equal("BOOK", File.ReadAllText(journal.TBBookLocalPath));
                Assert.Equal("COVER", File.ReadAllText(journal.TBImgLocalPath));
                Assert.StartsWith(AppConfig.Instance.LibDataFolder, journal.TBBookLocalPath);
                Assert.Equal((int)TransferState.STATE_DOWNLOAD_FINISHED, new TransTBRecordDao().GetRecord("g1").State);
                // a journal whose record is finished is read locally from now on
                Assert.Equal(JournalState.PlayByLocal, DataService.Instance.CreateTransferJournalData("g1", "r1", GlobalConfig.LIB_RES_FLAG.ELET)._JournalState);
                DataService.Instance["g1"].Model = journal;

                DownloadManager.Instance.Cancel("r1");
                Assert.Null(new TransTBRecordDao().GetRecord("g1"));
                Assert.Equal(0, SQLiteHelper.SqliteConn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ?", "g1"));
            }
        }
    }
}
