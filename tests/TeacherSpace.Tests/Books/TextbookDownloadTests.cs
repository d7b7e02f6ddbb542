using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using lanvoto.transfer;
using SELMELIO.Common;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Transfer;
using Xunit;

namespace TeacherSpace.Tests.Books
{
    /// <summary>A textbook download through TBsDownloadManager (lanvoto.books) from a local server into the local DB and folder.</summary>
    [Collection("LocalDB")]
    public class TextbookDownloadTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "tb-dl-" + Guid.NewGuid().ToString("N"));
        private readonly ManualResetEventSlim mHeld = new ManualResetEventSlim();
        private readonly ManualResetEventSlim mRelease = new ManualResetEventSlim(true);
        private int mBookRequests;
        private bool mInfoFails;

        public TextbookDownloadTests()
        {
            SQLiteHelper.DataDirectory = mDir;
            AppClientConfig.ResourceDir = Path.Combine(mDir, "res");
            AppGlobal.CurrUserId = "u1";
            AppGlobal.SynchronizationContext = null;
        }

        public void Dispose()
        {
            mRelease.Set();
            SQLiteHelper.Close();
        }

        private string Serve(TestServer.Request r)
        {
            switch (r.Path)
            {
                case "/textbook/info":
                    if (mInfoFails)
                    {
                        return JsonConvert.SerializeObject(new { status = "500", msg = "no such textbook" });
                    }
                    return JsonConvert.SerializeObject(new { status = "200", data = new { tbid = "tb1", Name = "语文", VersionId = "1.0.0", path = "books/tb1/book.pdf", thumbPath = "books/tb1/cover.jpg" } });
                case "/textbook/chapters":
                    return JsonConvert.SerializeObject(new { status = "200", data = new { Chapters = new[] { new { id = "c1", Name = "第一单元" } } } });
                case "/textbook/resources":
                    return JsonConvert.SerializeObject(new { status = "200", data = new[] { new { ID = "r1", pkId = "r1", URL = "books/tb1/r1.mp3" } } });
                case "/books/tb1/book.pdf":
                    if (Interlocked.Increment(ref mBookRequests) == 1)
                    {
                        mHeld.Set();
                        mRelease.Wait(10000);
                    }
                    return "BOOK";
                default:
                    return r.Path.StartsWith("/books/") ? "FILE " + r.Path : null;
            }
        }

        private static ChaptersModelList Chapters()
        {
            return new ChaptersModelList { new ChaptersModel { ID = "c1", Name = "第一单元", IsChecked = true, DownLoadPath = "books/tb1/c1.zip" } };
        }

        private static TransferTextbookModel Stored()
        {
            return new TransferTextBookDataAccess().GetTBsByTbId("tb1");
        }

        [Fact]
        public void DownloadTextBookFiles_FetchesBookChaptersAndResources_ReportsProgress_BookEndsDownloaded()
        {
            using (var server = new TestServer(Serve))
            {
                ConfigHelper.WebServerUrl = server.Url;
                var progress = new List<int>();
                var added = new List<string>();
                var messages = new List<string>();
                var manager = new TBsDownloadManager
                {
                    NotificationDownloadProgressCallBack = tb => { lock (progress) progress.Add(tb.TransProgress); },
                    AddMyTextBookCallBack = tb => added.Add(tb.TBId),
                    NotificationMessageCallBack = (id, msg, kind) => messages.Add(msg)
                };
                TransferTextbookModel book = null;

                manager.DownloadTextBookFiles("tb1", 0, Chapters(), ref book, true);

                string dir = AppClientConfig.ResourceDir + @"\u1\tb1";
                // the resources come after the book files; the book is Downloaded again once its chapters' resources are in
                Assert.True(TestServer.WaitFor(() => Stored()?.State == (int)TransferState.Downloaded && File.Exists(Path.Combine(dir, "c1", "r1.mp3"))), string.Join("; ", messages));
                TransferTextbookModel stored = Stored();
                Assert.Equal(dir, stored.Path);
                Assert.Equal(100, stored.TransProgress);
                Assert.Equal("u1", stored.UserID);
                Assert.Equal("语文", stored.TBName);
                Assert.Equal("BOOK", File.ReadAllText(Path.Combine(dir, "book.pdf")));
                Assert.True(File.Exists(Path.Combine(dir, "cover.jpg")));
                Assert.True(File.Exists(Path.Combine(dir, "c1.zip")));
                Assert.Equal(new[] { "tb1" }, added);
                lock (progress)
                {
                    Assert.Contains(50, progress);
                    Assert.Equal(100, progress.Last());
                }
                // the chapter's resource record is stored and stamped as downloaded
                ResourcesModel res = new ResourcesDataAccess().GetResourcesByBookId("tb1").Single();
                Assert.Equal("c1", res.ChapterID);
                Assert.False(string.IsNullOrEmpty(res.DOWNTIMESTAMP));
                Assert.Empty(messages);
            }
        }

        [Fact]
        public void ChapterDownload_LeavesOnlyTheBooksRowOnTheShelf()
        {
            using (var server = new TestServer(Serve))
            {
                ConfigHelper.WebServerUrl = server.Url;
                TransferTextbookModel book = null;

                new TBsDownloadManager().DownloadTextBookFiles("tb1", 1, Chapters(), ref book, true);

                string resource = Path.Combine(AppClientConfig.ResourceDir + @"\u1\tb1", "c1", "r1.mp3");
                Assert.True(TestServer.WaitFor(() => File.Exists(resource) && Stored()?.State == (int)TransferState.Downloaded));
                Assert.Equal(new[] { "tb1" }, new TransferTextBookDataAccess().GetMyTextBooks().Select(t => t.ID));
            }
        }

        [Fact]
        public void SuspendDownloadTextBook_PausesTheBook_ResumeDownloadTextBook_FinishesIt()
        {
            using (var server = new TestServer(Serve))
            {
                ConfigHelper.WebServerUrl = server.Url;
                mRelease.Reset();
                var paused = new ManualResetEventSlim();
                var manager = new TBsDownloadManager
                {
                    NotificationDownloadProgressCallBack = tb => { if (tb.State == (int)TransferState.Paused) paused.Set(); }
                };
                TransferTextbookModel book = null;
                manager.DownloadTextBookFiles("tb1", 0, Chapters(), ref book, false);
                Assert.True(mHeld.Wait(20000), "book file asked for");

                Assert.True(manager.SuspendDownloadTextBook(Stored()));
                mRelease.Set();
                Assert.True(paused.Wait(10000), "paused");
                Assert.Equal((int)TransferState.Paused, Stored().State);
                Assert.NotEqual(100, Stored().TransProgress);

                Assert.True(manager.ResumeDownloadTextBook(Stored()));
                Assert.True(TestServer.WaitFor(() => Stored()?.State == (int)TransferState.Downloaded), "finished");
                Assert.Equal(100, Stored().TransProgress);
                Assert.Equal(2, mBookRequests);
                string dir = Stored().Path;
                Assert.Equal("BOOK", File.ReadAllText(Path.Combine(dir, "book.pdf")));
                Assert.True(File.Exists(Path.Combine(dir, "c1.zip")));
            }
        }
    
        [Fact]
        public void DownloadTextBookFiles_TextbookServiceFails_ReportsErrorAndAsksForRetry_NothingOnTheShelf()
        {
            using (var server = new TestServer(Serve))
            {
                ConfigHelper.WebServerUrl = server.Url;
                mInfoFails = true;
                var asked = new ManualResetEventSlim();
                var messages = new List<DownloadMsgEnum>();
                var manager = new TBsDownloadManager
                {
                    NotificationMessageCallBack = (id, msg, kind) => { lock (messages) messages.Add(kind); },
                    QuestionRetryDownloadFailCallBack = () => { asked.Set(); return false; }
                };
                TransferTextbookModel book = null;

                manager.DownloadTextBookFiles("tb1", 0, Chapters(), ref book, true);

                Assert.True(asked.Wait(20000), "retry asked");
                lock (messages) Assert.Equal(DownloadMsgEnum.Error, Assert.Single(messages));
                Assert.Null(Stored());
                Assert.DoesNotContain(server.Requests, r => r.Path.StartsWith("/books/"));
            }
        }

        [Fact]
        public void CancelDownloadTextBookByTBId_WhileDownloading_DropsTheShelfRecord()
        {
            using (var server = new TestServer(Serve))
            {
                ConfigHelper.WebServerUrl = server.Url;
                mRelease.Reset();
                var stopped = new ManualResetEventSlim();
                var manager = new TBsDownloadManager
                {
                    NotificationDownloadProgressCallBack = tb => { if (tb.State == (int)TransferState.Paused) stopped.Set(); }
                };
                TransferTextbookModel book = null;
                manager.DownloadTextBookFiles("tb1", 0, Chapters(), ref book, true);
                Assert.True(mHeld.Wait(20000), "book file asked for");

                Assert.True(manager.CancelDownloadTextBookByTBId(Stored()));
                Assert.Null(Stored());
                mRelease.Set();
                Assert.True(stopped.Wait(10000), "download stopped");
                Thread.Sleep(500);
                Assert.Null(Stored());
                Assert.Equal(1, mBookRequests);
                Assert.DoesNotContain(server.Requests, r => r.Path == "/textbook/resources");
            }
        }
    }
}
