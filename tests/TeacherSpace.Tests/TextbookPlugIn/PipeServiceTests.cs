using System.IO;
using System.Runtime.CompilerServices;
using IxneRix;
using IxneRix.action;
using IxneRix.Common;
using Xunit;
using Client = WELDEDEX.TeacherSpace.Application;

namespace TeacherSpace.Tests.TextbookPlugIn
{
    /// <summary>
    /// The plug-in's pipe service against the teacher client's commands (010). Message-mode named pipes do not run
    /// under Mono (PlatformNotSupportedException), so the lines go straight to RunManager.Dispatch, the method the
    /// pipe server calls for each line; replies are read back with the teacher client's classes.
    /// </summary>
    public class PipeServiceTests
    {
        private const string BookUrl = "WELDEDEX-LANTEVAN://b1/u1/r1/0/w1/c1/12";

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
        public void BookInfo_WhenTheServerRefusesTheLogin_RepliesToTheAskingClientWithAFailedBookInfo()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("authorizeCode.json") ? "{\"State\":\"500100\",\"Message\":\"no\"}" : null))
            {
                // 014's ConfigHelper reads the plug-in's settings from BaseDirectory + "Config.xml" (no separator under Mono)
                File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + "Config.xml",
                    $"<appSettings productHost=\"{server.Url}\" testHost=\"{server.Url}\" httpMode=\"http\" httpListenerPort=\"18888\" />");
                var asking = new StringWriter();
                var request = new Client.BookInfoCmd { BookUrl = BookUrl };

                Dispatch(new LineWriter(asking), request.ToMsgDataStr());

                var reply = Client.BookInfoCommand.ToCommand<Client.BookInfoCmd>(asking.ToString().Trim());
                Assert.Equal(request.CommandID, reply.CommandID);
                Assert.False(reply.Success);
                Assert.False(string.IsNullOrEmpty(reply.Data));
                Assert.Contains(server.Requests, r => r.Path.EndsWith("jxw-sdk-web/saas/auth/authorizeCode.json"));
            }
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
                target.WriteLine(value);
            }
        }
    }
}
