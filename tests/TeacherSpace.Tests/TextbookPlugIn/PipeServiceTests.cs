using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using IxneRix;
using IxneRix.action;
using IxneRix.Common;
using lanvoto.sdkContext;
using SELMELIO.LocalDB;
using Xunit;
using Client = WELDEDEX.TeacherSpace.Application;

namespace TeacherSpace.Tests.TextbookPlugIn
{
    /// <summary>
    /// The plug-in's pipe service against the teacher client's commands (010). Message-mode named pipes do not run
    /// under Mono (PlatformNotSupportedException), so the lines go straight to RunManager.Dispatch, the method the
    /// pipe server calls for each line; replies are read back with the teacher client's classes.
    /// One SDK server for the class: the plug-in reads its address from Config.xml once (RunManager's first use).
    /// Its login refuses users whose id starts with "refused"; its textbook list holds book b1.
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
            // other test classes point the shared SDK facade elsewhere; the plug-in initialises it only once
            SDKContext.Instance.Init(Server.Url + "jxw-sdk-web/saas", "c1", false, "161");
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
                if (r.Path.EndsWith("/textbook/list.json"))
                    return "{\"errno\":\"0\",\"errmsg\":\"success\",\"data\":{\"list\":[{\"id\":\"b1\",\"detail\":"
                        + "{\"book_size\":\"1000\",\"res_size\":\"0\",\"rkxd_name\":\"小学\",\"zxxkc_name\":\"数学\",\"fascicule_name\":\"上册\",\"edition\":\"人教版\"}}]}}";
                return null;
            });
            // 014's ConfigHelper reads the plug-in's settings from BaseDirectory + "Config.xml" (no separator under Mono)
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "Config.xml",
                $"<appSettings productHost=\"{server.Url}\" testHost=\"{server.Url}\" httpMode=\"http\" httpListenerPort=\"18888\" />");
            return server;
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
