using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using IxneRix;
using IxneRix.action;
using IxneRix.Common;
using lanvoto.sdkContext;
using Newtonsoft.Json.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Transfer;
using SELMELIO.Utilities;
using Xunit;
using Client = WELDEDEX.TeacherSpace.Application;

namespace TeacherSpace.Tests.TextbookPlugIn
{
    /// <summary>
    /// The plug-in's pipe service against the teacher client's commands (WELDEDEX.TeacherSpace.Application). Message-mode named pipes do not run
    /// under Mono (PlatformNotSupportedException), so the lines go straight to RunManager.Dispatch, the method the
    /// pipe server calls for each line; replies are read back with the teacher client's classes.
    /// One SDK server for the class: the plug-in reads its address from Config.xml once (RunManager's first use).
    /// Its login refuses users whose id starts with "refused"; its textbook list holds book b1. The same listener is the
    /// textbook server (Config.xml WebServerUrl): books b1 and b2 with their files and chapters, and the update checks.
    /// OPENBOOK opens the reader window (WPF, absent under Mono) and EXIT ends the process: only their parsing is tested.
    /// </summary>
    [Collection("LocalDB")]
    public class PipeServiceTests : IDisposable
    {
        private const string BookUrl = "WELDEDEX-LANTEVAN://b1/u1/r1/0/w1/c1/12";
        private static readonly TestServer Server = StartServer();
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "tortero-" + Guid.NewGuid().ToString("N"));

        public PipeServiceTests()
        {
            Directory.CreateDirectory(mDir);
            SQLiteHelper.DataDirectory = mDir;
            AppClientConfig.ResourceDir = Path.Combine(mDir, "res");
            // the textbook server is the Config.xml setting (other test classes set it in code)
            ConfigHelper.WebServerUrl = null;
            // other test classes point the shared SDK facade elsewhere; the plug-in initialises it only once
            SDKContext.Instance.Init(Server.Url + "jxw-sdk-web/saas", "c1", false, "161");
            // and replace the plug-in's download-progress callback (set once by RunManager.InitConfig): put it back
            SDKContext.Instance.SetNotificationDownloadProgressCallBack((NotifyDownloadProgress)typeof(RunManager)
                .GetMethod("UpdateDownloadProgress", BindingFlags.NonPublic | BindingFlags.Instance).CreateDelegate(typeof(NotifyDownloadProgress), RunManager.Instance));
        }

        public void Dispose()
        {
            SDKContext.Instance.Logout();
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        private static TestServer StartServer()
        {
            var server = new TestServer(r =>
            {
                string user = Regex.Match(r.Body ?? "", "user_id=([^&]*)").Groups[1].Value;
                if (r.Path.EndsWith("/auth/authorizeCode.json"))
                    return user.StartsWith("refused") ? "{\"statusCode\":\"500100\",\"msg\":\"no\"}"
                        : "{\"statusCode\":\"500110\",\"dataMap\":{\"authorize_code\":\"code-" + user + "\",\"user_id\":\"" + user + "\"}}";
                if (r.Path.EndsWith("/auth/accessToken.json"))
                    return "{\"statusCode\":\"200\",\"dataMap\":{\"access_token\":{\"access_token\":\"T-" + user + "\"}}}";
                string book = Regex.Match(r.Body ?? "", "\"tbid\":\"([^\"]*)\"").Groups[1].Value;
                if (r.Path == "/textbook/info")
                    return Books.ContainsKey(book) ? JObject.FromObject(new { status = "200", data = new { tbid = book, Name = Books[book], VersionId = "1",
                        path = $"books/{book}/book.pdf", thumbPath = $"books/{book}/cover.jpg" } }).ToString() : "{\"status\":\"404\"}";
                if (r.Path == "/textbook/chapters")
                    return JObject.FromObject(new { status = "200", data = new { Chapters = new[] { new { id = book + "-c1", Name = "第一单元" } } } }).ToString();
                if (r.Path.StartsWith("/books/"))
                    return "FILE " + r.Path;
                if (r.Path.EndsWith("/check_chapter_update.json"))
                    return "{\"errno\":0,\"results\":[{\"tbid\":\"b2\",\"lstChptUpdateInfo\":[\"b2-c1\"]}]}";
                if (r.Path.EndsWith("/detail.json"))
                    return "{\"errno\":0,\"results\":[{\"tbid\":\"b2\",\"bookList\":[{\"chptid\":\"b2-c1\",\"bIsUpdateOriginChap\":true}]}]}";
                if (r.Path.EndsWith("/check_tbrenew.json"))
                    return "{\"Result\":\"110\",\"LstTbUpdate\":[{\"Tbid\":\"b1\",\"IsUpdate\":false}]}";
                if (r.Path.EndsWith("/textbook/list.json"))
                    return "{\"errno\":\"0\",\"errmsg\":\"success\",\"data\":{\"list\":[{\"id\":\"b1\",\"detail\":"
                        + "{\"book_size\":\"1000\",\"res_size\":\"0\",\"rkxd_name\":\"小学\",\"zxxkc_name\":\"数学\",\"fascicule_name\":\"上册\",\"edition\":\"人教版\"}}]}}";
                return null;
            });
            // lanvoto.utility's ConfigHelper reads the plug-in's settings from BaseDirectory + "Config.xml" (no separator under Mono)
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "Config.xml",
                $"<appSettings productHost=\"{server.Url}\" WebServerUrl=\"{server.Url}\" testHost=\"{server.Url}\" httpMode=\"http\" httpListenerPort=\"18888\" />");
            return server;
        }

        private static readonly Dictionary<string, string> Books = new Dictionary<string, string> { { "b1", "数学上册" }, { "b2", "语文下册" } };

        /// <summary>Signs the user in and puts the books on the shelf as the download manager leaves them (by TBId, downloaded).</summary>
        private static void ShelfOf(string user, params string[] books)
        {
            Assert.Equal(0, SDKContext.Instance.Login("code-" + user, user));
            foreach (string book in books)
                new TransferTextBookDataAccess().UpdateTB(new TransferTextbookModel { TBId = book, UserID = user, TBName = Books[book], TransProgress = 100 });
        }

        /// <summary>The form field of the last request to the api, decoded.</summary>
        private static string Posted(string api, string field)
        {
            string body = Server.Requests.Last(r => r.Path.EndsWith(api)).Body;
            return Uri.UnescapeDataString(Regex.Match(body, field + "=([^&]*)").Groups[1].Value.Replace('+', ' '));
        }

        private static string Url(string book, string user)
        {
            return $"WELDEDEX-LANTEVAN://{book}/{user}/r1/0/w1/c1";
        }

        [Fact]
        public void StartArgument_IsSplitIntoItsParts()
        {
            OpenBookParams p = ReaderService.ParseParam(BookUrl);
            Assert.Equal(new[] { "b1", "u1", "r1", "0", "w1", "c1" },
                new[] { p.BOOK_ID, p.USER_ID, p.RESOURCE_ID, p.ENV, p.USER_ID_WELDEDEX, p.CLIENT_ID });
            Assert.Equal(12, p.PAGE_NUMBER);
            Assert.Equal(-1, ReaderService.ParseParam("WELDEDEX-LANTEVAN://b1/u1/r1/0/w1/c1").PAGE_NUMBER);
        }

        [Fact]
        public void TeacherClientCommands_ParseToThePlugInsCommands()
        {
            var open = BookInfoCommand.ToCommand<OpenBookCmd>(new Client.OpenBookCmd { BookUrl = BookUrl }.ToMsgDataStr());
            Assert.Equal(BookUrl, open.BookUrl);
            var info = BookInfoCommand.ToCommand<BookInfoCmd>(new Client.BookInfoCmd { BookUrl = BookUrl }.ToMsgDataStr());
            Assert.Equal(BookUrl, info.BookUrl);
            var export = BookInfoCommand.ToCommand<ExportBookCmd>(
                new Client.ExportBookCmd { BookId = "b1", SavePath = "/tmp/x", DownloadType = 1 }.ToMsgDataStr());
            Assert.Equal(new object[] { "b1", "/tmp/x", 1 }, new object[] { export.BookId, export.SavePath, export.DownloadType });
            var import = BookInfoCommand.ToCommand<ImportBookCmd>(new Client.ImportBookCmd { BookUrl = BookUrl, BookFile = "b1.tzip" }.ToMsgDataStr());
            Assert.Equal("b1.tzip", import.BookFile);
            Assert.NotNull(BookInfoCommand.ToCommand<ExitReaderCmd>(new Client.ExitReaderCmd().ToMsgDataStr()));
            var live = new Client.OpenBookLiveCmd { BookUrl = BookUrl, BookFile = "b1.tzip" };
            var liveCmd = BookInfoCommand.ToCommand<OpenBookLiveCmd>(live.ToMsgDataStr());
            Assert.Equal(live.CommandID, liveCmd.CommandID);
            Assert.Equal(BookUrl, liveCmd.BookUrl);
        }

        [Theory]
        [InlineData("null")]
        [InlineData("not json")]
        [InlineData(@"{""Command"":""UNKNOWN"",""Data"":""{}""}")]
        public void BrokenOrUnknownLines_AreDropped(string line)
        {
            Assert.Null(BookInfoCommand.ToCommand(line));
        }

        [Fact]
        public void PlugInReplies_AreUnderstoodByTheTeacherClient()
        {
            // the exit command says EXIT (it said ERROR), and the answer to OPENBOOKLIVE carries the request's id
            Assert.NotNull(Client.BookInfoCommand.ToCommand<Client.ExitReaderCmd>(new ExitReaderCmd().ToMsgDataStr()));
            Assert.Null(Client.BookInfoCommand.ToCommand<Client.ErrorInfoCmd>(new ExitReaderCmd().ToMsgDataStr()));
            var response = Client.BookInfoCommand.ToCommand<Client.ResponseCmd>(new ResponseCmd { CommandID = "c9" }.ToMsgDataStr());
            Assert.Equal("c9", response.CommandID);
            var progress = Client.BookInfoCommand.ToCommand<Client.ImportProgressCmd>(
                new ImportProgressCmd { BookID = "b1", Progress = -1, Success = false }.ToMsgDataStr());
            Assert.False(progress.Success);
            Assert.Equal("b1", progress.BookID);
        }

        [Fact]
        public void BookInfo_OfABookOnTheServersList_RepliesItsSizeAndName()
        {
            var asking = new StringWriter();
            var request = new Client.BookInfoCmd { BookUrl = Url("b1", "info-user") };

            Dispatch(new LineWriter(asking), request.ToMsgDataStr());

            var reply = Client.BookInfoCommand.ToCommand<Client.BookInfoCmd>(asking.ToString().Trim());
            Assert.Equal(request.CommandID, reply.CommandID);
            Assert.True(reply.Success);
            Assert.Equal(1000, reply.BookInfoObj.BookSize); // no resource size: the book's size
            Assert.Equal("小学数学上册人教版", reply.BookInfoObj.BookName);
            Assert.Contains(Server.Requests, r => r.Path.EndsWith("/auth/accessToken.json") && r.Body.Contains("code=code-info-user"));
        }

        [Fact]
        public void BookInfo_OfABookNotOnTheList_RepliesAFailedBookInfoWithTheReason()
        {
            var asking = new StringWriter();

            Dispatch(new LineWriter(asking), new Client.BookInfoCmd { BookUrl = Url("b9", "info-user2") }.ToMsgDataStr());

            var reply = Client.BookInfoCommand.ToCommand<Client.BookInfoCmd>(asking.ToString().Trim());
            Assert.False(reply.Success);
            Assert.Equal("没有获取到课本信息", reply.Data);
        }

        [Fact]
        public void BookInfo_WhenTheServerRefusesTheLogin_RepliesToTheAskingClientWithAFailedBookInfo()
        {
            var asking = new StringWriter();
            var request = new Client.BookInfoCmd { BookUrl = Url("b1", "refused-info") };

            Dispatch(new LineWriter(asking), request.ToMsgDataStr());

            var reply = Client.BookInfoCommand.ToCommand<Client.BookInfoCmd>(asking.ToString().Trim());
            Assert.Equal(request.CommandID, reply.CommandID);
            Assert.False(reply.Success);
            Assert.Contains("refused-info", reply.Data);
            Assert.Contains(Server.Requests, r => r.Path.EndsWith("jxw-sdk-web/saas/auth/authorizeCode.json") && r.Body.Contains("user_id=refused-info"));
        }

        [Fact]
        public void Export_OfABookNotDownloadedWhileNobodyIsSignedIn_RepliesAFailedPackProgress()
        {
            SDKContext.Instance.Logout();
            var asking = new StringWriter();
            var request = new Client.ExportBookCmd { BookId = "b-new", SavePath = mDir, DownloadType = 0 };

            Dispatch(new LineWriter(asking), request.ToMsgDataStr());

            var reply = Client.BookInfoCommand.ToCommand<Client.PackProgressCmd>(WaitForLine(asking));
            Assert.Equal(request.CommandID, reply.CommandID);
            Assert.Equal("b-new", reply.BookID);
            Assert.False(reply.Success);
        }

        [Fact]
        public void Import_WhenTheServerRefusesTheLogin_RepliesAFailedImportProgress()
        {
            var asking = new StringWriter();
            var request = new Client.ImportBookCmd { BookUrl = Url("b2", "refused-import"), BookFile = "b2.tzip" };

            Dispatch(new LineWriter(asking), request.ToMsgDataStr());

            // the teacher client waits for IMPORT_PACKPROGRESS only (done at 100 or on failure)
            var reply = Client.BookInfoCommand.ToCommand<Client.ImportProgressCmd>(asking.ToString().Trim());
            Assert.Equal(request.CommandID, reply.CommandID);
            Assert.Equal("b2", reply.BookID);
            Assert.False(reply.Success);
            Assert.Contains("refused-import", reply.Data);
        }

        [Fact]
        public void ChangeUser_WhenTheNewUsersLoginIsRefused_LogsInAgainOnTheNextSwitch()
        {
            Assert.ThrowsAny<Exception>(() => RunManager.Instance.ChangeUser("c1", "refused-switch"));
            Assert.ThrowsAny<Exception>(() => RunManager.Instance.ChangeUser("c1", "refused-switch"));
        }

        [Fact]
        public void OpenBook_LinkForABookOnTheShelf_PassesTheUpdateCheckOnItsWayToTheReader()
        {
            ShelfOf("open-user", "b1", "b2");

            // WeldedexAction.openBook: false (no update) is the branch that calls SDKContext.OpenBook (its reader window is WPF)
            Assert.False(BookResourceChecker.CheckTextBooksUpdateDoWorkSingle("b1"));

            Assert.Equal(new[] { "b1" }, JArray.Parse(Posted("check_tbrenew.json", "tb_list")).Select(b => (string)b["Tbid"]));
        }

        [Fact]
        public void ShelfUpdateCheck_PostsTheShelfsBooksWithTheirChangedChapters()
        {
            ShelfOf("check-user", "b1", "b2");

            BookResourceChecker.CheckTextBooksUpdateDoWork();

            Assert.Equal(new[] { "b1", "b2" }, Posted("check_chapter_update.json", "tbids").Split(',').OrderBy(b => b));
            var books = JArray.Parse(Posted("check_tbrenew.json", "tb_list")).ToDictionary(b => (string)b["Tbid"], b => (string)b["ChapterIds"]);
            Assert.Equal("b2-c1", books["b2"]);
            Assert.True(books.ContainsKey("b1"));
        }

        [Fact]
        public void Export_OfABookNotDownloaded_DownloadsAndPacksItUnderItsId_ImportAfterDeletingPutsItBack_AnotherTeachersImportLandsOnHisShelf()
        {
            ShelfOf("export-user");
            var asking = new StringWriter();
            var export = new Client.ExportBookCmd { BookId = "b2", SavePath = Path.Combine(mDir, "export"), DownloadType = 0 };

            Dispatch(new LineWriter(asking), export.ToMsgDataStr());

            // the teacher client is done at pack progress 100 (or at a failed reply)
            Assert.True(TestServer.WaitFor(() => Lines(asking).Any(l => Client.BookInfoCommand.ToCommand<Client.PackProgressCmd>(l)?.Progress == 100)), asking.ToString());
            var lines = Lines(asking);
            Assert.All(lines, l => Assert.Equal("b2", (string)JObject.Parse((string)JObject.Parse(l)["Data"])["BookID"]));
            Assert.Equal(100, lines.Select(l => Client.BookInfoCommand.ToCommand<Client.DownloadProgressCmd>(l)).Last(c => c != null).Progress);
            string package = Path.Combine(export.SavePath, "b2.tb");
            Assert.True(File.Exists(package));

            // the teacher client waits for import progress 100 (or a failed reply)
            void Import(string user)
            {
                asking.GetStringBuilder().Clear();
                Dispatch(new LineWriter(asking), new Client.ImportBookCmd { BookUrl = Url("b2", user), BookFile = package }.ToMsgDataStr());
                Assert.True(TestServer.WaitFor(() => Lines(asking).Any(l => Client.BookInfoCommand.ToCommand<Client.ImportProgressCmd>(l)?.Progress >= 100)), asking.ToString());
            }

            Assert.True(SDKContext.Instance.DeleteTextBook("b2"));
            Import("export-user");
            TransferTextbookModel shelved = SDKContext.Instance.GetLocalMyTextbookList().Single(b => b.ID == "b2");
            Assert.Equal("语文下册", shelved.Name);
            Assert.Equal("语文下册", new TextbooksDataAccess().GetModel("b2")?.BookName);
            Assert.Equal(new[] { "b2-c1" }, new ChaptersDataAccess().GetChaptersByTbId("b2").Select(c => c.ID));

            // another teacher imports the same package: it lands on his shelf, and stays on the exporter's
            Import("import-user");
            Assert.Equal("语文下册", SDKContext.Instance.GetLocalMyTextbookList().Single(b => b.ID == "b2").Name);
            Assert.Equal(new[] { "export-user", "import-user" }, new TransferTextBookDataAccess().GetMyTextBooks().Select(b => b.UserID).OrderBy(u => u));
        }

        /// <summary>The first line a client got (export answers from a worker task).</summary>
        private static string WaitForLine(StringWriter client)
        {
            for (int i = 0; i < 500; i++)
            {
                lock (client)
                {
                    if (client.ToString().Length > 0)
                        return client.ToString().Split('\n').First().Trim();
                }
                Thread.Sleep(10);
            }
            return "";
        }

        private static string[] Lines(StringWriter client)
        {
            lock (client)
                return client.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
        }

        /// <summary>Apart from the test, so that Mono runs RunManager's initialiser (it reads Config.xml) only once the file is written.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Dispatch(StreamWriter pipe, string line)
        {
            RunManager.Instance.Dispatch(pipe, line);
        }

        /// <summary>A StreamWriter whose lines land in a StringWriter (the pipe's writer type is StreamWriter).</summary>
        private class LineWriter : StreamWriter
        {
            private readonly StringWriter target;

            public LineWriter(StringWriter target) : base(Stream.Null)
            {
                this.target = target;
            }

            public override void WriteLine(string value)
            {
                lock (target)
                    target.WriteLine(value);
            }
        }
    }
}
