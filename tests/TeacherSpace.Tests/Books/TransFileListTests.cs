using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Transfer;
using Xunit;

namespace TeacherSpace.Tests.Books
{
    /// <summary>The textbook file queue (TransFileList over lanvoto.utility's TransFileCommonHelper) against a local server.</summary>
    public class TransFileListTests
    {
        [Fact]
        public void QueuedFilesPauseResumeAndFinish()
        {
            var held = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var requests = new List<string>();
            var listener = new HttpListener();
            string url = TestServer.FreeUrl();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Task.Run(() =>
                    {
                        string path = context.Request.Url.AbsolutePath;
                        bool first;
                        lock (requests) { requests.Add(path); first = requests.Count == 1; }
                        if (first)
                        {
                            held.Set();
                            release.Wait(10000);
                        }
                        try
                        {
                            byte[] body = Encoding.UTF8.GetBytes("content of " + Path.GetFileName(path));
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    });
                }
            });

            string dir = Path.Combine(Path.GetTempPath(), "transfilelist-" + Guid.NewGuid().ToString("N"));
            ConfigHelper.WebServerUrl = url;
            try
            {
                var finished = new List<TransferFileModel>();
                var allDone = new ManualResetEventSlim();
                var list = new TransFileList();
                list.OnTransFileFinished += (sender, file) =>
                {
                    lock (finished) { finished.Add(file); if (finished.Count == 2) allDone.Set(); }
                };
                var a = new TransferFileModel { Id = "tb1", OriginalPath = "books/tb1/a.txt", SavePath = dir, TransferType = TransferType.Download };
                var b = new TransferFileModel { Id = "tb1", OriginalPath = "books/tb1/b.txt", SavePath = dir, TransferType = TransferType.Download };

                list.StartTrans(a);
                Assert.True(held.Wait(10000), "held");
                list.StartTrans(b);
                Assert.Equal(TransferState.Pending, b.State);

                list.SuspendTrans();
                Assert.Equal(TransferState.Suspended, a.State);
                release.Set();
                Thread.Sleep(500);
                Assert.Empty(finished); // paused: no end event
                Assert.Equal(2, list.LstTransFiles.Count);

                list.ResumeTrans();
                Assert.True(allDone.Wait(10000), "allDone " + a.State + " " + b.State + " " + requests.Count);
                Assert.Equal(TransferState.Finished, a.State);
                Assert.Equal(TransferState.Finished, b.State);
                Assert.Equal("content of a.txt", File.ReadAllText(Path.Combine(dir, "a.txt")));
                Assert.Equal("content of b.txt", File.ReadAllText(Path.Combine(dir, "b.txt")));
            }
            finally
            {
                ConfigHelper.WebServerUrl = null;
                listener.Close();
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
