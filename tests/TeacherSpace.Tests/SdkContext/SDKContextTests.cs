using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lanvoto.sdkContext;
using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Transfer;
using Xunit;

namespace TeacherSpace.Tests.SdkContext
{
    /// <summary>The textbook SDK facade as the plug-in calls it, against a local SDK server and a local database.</summary>
    [Collection("LocalDB")]
    public class SDKContextTests : IDisposable
    {
        private const string BookList = "{\"errno\":\"0\",\"errmsg\":\"success\",\"data\":{\"total\":\"1\",\"list\":[{\"id\":\"tb1\"}]}}";
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "lanvoto-sdk-" + Guid.NewGuid().ToString("N"));
        private readonly TestServer mServer;
        private string mListAnswer = BookList;
        private string mLoginAnswer = JsonConvert.SerializeObject(new
        {
            statusCode = "200",
            msg = "ok",
            dataMap = new { access_token = new { access_token = "T-1", client_id = "c1", user_id = "u1" } }
        });

        public SDKContextTests()
        {
            Directory.CreateDirectory(mDir);
            SQLiteHelper.DataDirectory = mDir;
            mServer = new TestServer(r => r.Path.EndsWith("/auth/accessToken.json") ? mLoginAnswer
                : r.Path.EndsWith("/textbook/list.json") ? mListAnswer
                : r.Path.EndsWith("/textbook/active.json") ? (r.Body.Contains("active_code=GOOD") ? "{\"errno\":\"0\",\"errmsg\":\"done\"}" : "{\"errno\":\"7\",\"errmsg\":\"wrong code\"}")
                : r.Path == "/textbook/info" ? JsonConvert.SerializeObject(new { status = "200", data = new { tbid = "tb1", Name = "Maths", VersionId = "1", path = "books/tb1/book.pdf", thumbPath = "books/tb1/cover.jpg" } })
                : r.Path == "/textbook/chapters" ? JsonConvert.SerializeObject(new { status = "200", data = new { Chapters = new[] { new { id = "c1", Name = "Unit 1" } } } })
                : r.Path.StartsWith("/books/") ? "FILE " + r.Path
                : null);
            ConfigHelper.WebServerUrl = mServer.Url;
            AppClientConfig.ResourceDir = Path.Combine(mDir, "res");
            Assert.True(SDKContext.Instance.Init(mServer.Url + "jxw-sdk-web/saas", "c1", false, "161"));
        }

        public void Dispose()
        {
            SDKContext.Instance.Dispose();
            mServer.Dispose();
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void LoginThenTextbookListGoesToTheServerWithTheToken()
        {
            Assert.Equal(0, SDKContext.Instance.Login("code-9", "u1"));
            string json = SDKContext.Instance.GetTextbookList("xd1", "xk1", "", "", 2, 20, 1, "");

            Assert.Equal(BookList, json);
            var login = mServer.Requests.First(r => r.Path == "/jxw-sdk-web/saas/auth/accessToken.json");
            Assert.Contains("code=code-9", login.Body);
            Assert.Contains("client_id=c1", login.Body);
            var list = mServer.Requests.Last();
            Assert.Contains("access_token=T-1", list.Body);
            Assert.Contains("xd=xd1", list.Body);
            Assert.Contains("page=2", list.Body);
        }

        [Fact]
        public void RefusedLoginLeavesNobodySignedIn()
        {
            mLoginAnswer = "{\"statusCode\":\"500\",\"msg\":\"code expired\"}";

            Assert.Equal(2, SDKContext.Instance.Login("old", "u1"));
            Assert.Equal("", SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1));
            Assert.Single(mServer.Requests);
        }

        [Fact]
        public void LoginBeforeInitOrWithoutCodeIsRejected()
        {
            Assert.False(SDKContext.Instance.Init("", "c1", false, "161"));
            Assert.Equal(-1, SDKContext.Instance.Login("", "u1"));
            Assert.Empty(mServer.Requests);
        }

        [Fact]
        public void ActivationFollowsTheServersAnswer()
        {
            string msg;
            Assert.False(SDKContext.Instance.ActiveTextbook("tb1", "GOOD", out msg));
            Assert.Empty(mServer.Requests);
            SDKContext.Instance.Login("code", "u1");

            Assert.False(SDKContext.Instance.ActiveTextbook("tb1", "BAD", out msg));
            Assert.Equal("wrong code", msg);
            Assert.True(SDKContext.Instance.ActiveTextbook("tb1", "GOOD", out msg));
            Assert.Contains("tb_id=tb1", mServer.Requests.Last().Body);
        }

        [Fact]
        public void InvalidTokenRaisesTheEventAndSignsOut()
        {
            int raised = 0;
            EventHandler handler = (s, e) => raised++;
            SDKContext.Instance.WhenTokenInvalidHandler += handler;
            try
            {
                SDKContext.Instance.Login("code", "u1");
                mListAnswer = "{\"errno\":\"401\",\"errmsg\":\"token invalid\"}";

                Assert.Equal("", SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, ""));
                Assert.Equal(1, raised);
                Assert.Equal("", SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, ""));
                Assert.Equal(1, raised);
            }
            finally
            {
                SDKContext.Instance.WhenTokenInvalidHandler -= handler;
            }
        }

        [Fact]
        public void LocalShelfHoldsOnlyTheSignedInUsersBooksAndDeleteRemovesOne()
        {
            SQLiteHelper.SqliteConn.InsertAll(new[]
            {
                new TransferTextbookModel { ID = "tb1", TBId = "tb1", TextBookId = "tb1", UserID = "u1", AddTime = "1" },
                new TransferTextbookModel { ID = "tb2", TBId = "tb2", TextBookId = "tb2", UserID = "u1", AddTime = "2" },
                new TransferTextbookModel { ID = "tb3", TBId = "tb3", TextBookId = "tb3", UserID = "u2", AddTime = "3" },
            });
            Assert.Empty(SDKContext.Instance.GetLocalMyTextbookList());
            SDKContext.Instance.Login("code", "u1");
            var deleted = new List<string>();
            SDKContext.Instance.SetDelBookFinishCallBack(b => deleted.Add(b.ID));

            Assert.Equal(new[] { "tb2", "tb1" }, SDKContext.Instance.GetLocalMyTextbookList().Select(b => b.ID));
            Assert.False(SDKContext.Instance.DeleteTextBook("tb3"));
            Assert.True(SDKContext.Instance.DeleteTextBook("tb1"));

            Assert.Equal(new[] { "tb2" }, SDKContext.Instance.GetLocalMyTextbookList().Select(b => b.ID));
            Assert.Equal(new[] { "tb1" }, deleted);
        }
    
        [Fact]
        public void DownloadTaskReportsProgress_TheBookExportsAndImportsBack()
        {
            var progress = new List<int>();
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(tb => { lock (progress) progress.Add(tb.TransProgress); });
            var chapters = new ChaptersModelList { new ChaptersModel { ID = "c1", Name = "Unit 1", IsChecked = true, DownLoadPath = "books/tb1/c1.zip" } };
            Assert.False(SDKContext.Instance.AddNewDownloadTask("tb1", 0, chapters));
            SDKContext.Instance.Login("code", "u1");

            Assert.True(SDKContext.Instance.AddNewDownloadTask("tb1", 0, chapters));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (SDKContext.Instance.GetLocalMyTextbookList().SingleOrDefault()?.State != (int)TransferState.Downloaded && watch.Elapsed.TotalSeconds < 20)
                System.Threading.Thread.Sleep(100);
            lock (progress) Assert.Equal(100, progress.Last());
            TransferTextbookModel book = SDKContext.Instance.GetLocalMyTextbookList().Single();

            string export = Path.Combine(mDir, "export");
            Assert.True(SDKContext.Instance.ExportBook(book, export, (id, p) => { }, id => false));
            Assert.True(SDKContext.Instance.DeleteTextBook(book.ID));
            int refreshed = 0;
            SDKContext.Instance.InportBook(Directory.GetFiles(export, "*.tb", SearchOption.AllDirectories), new System.ComponentModel.DoWorkEventArgs(null),
                msg => true, (s, e) => { }, tb => refreshed++, v => { });

            Assert.Equal("tb1", SDKContext.Instance.GetLocalMyTextbookList().Single().ID);
            Assert.Equal(1, refreshed);
        }
    }
}
