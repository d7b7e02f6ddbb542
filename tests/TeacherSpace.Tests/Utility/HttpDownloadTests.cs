using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using Xunit;

namespace TeacherSpace.Tests.Utility
{
    /// <summary>HttpHelper's resumable multi-part download ("MINENABLE") against a local server that honours Range.</summary>
    [Collection("LocalDB")]
    public class HttpDownloadTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "lanvoto-dl-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener mListener = new HttpListener();
        private readonly byte[] mBody = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
        private readonly List<string> mRanges = new List<string>();
        private readonly string mUrl;

        public HttpDownloadTests()
        {
            Directory.CreateDirectory(mDir);
            SQLiteHelper.DataDirectory = mDir;
            mUrl = TestServer.FreeUrl();
            mListener.Prefixes.Add(mUrl);
            mListener.Start();
            Task.Run(() => Serve());
            mUrl += "files/book.zip";
        }

        public void Dispose()
        {
            mListener.Close();
            SQLiteHelper.Close();
            Directory.Delete(mDir, true);
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var response = context.Response;
                string range = context.Request.Headers["Range"];
                if (context.Request.HttpMethod == "HEAD")
                {
                    response.ContentLength64 = mBody.Length;
                    response.Close();
                    continue;
                }
                lock (mRanges)
                {
                    mRanges.Add(range);
                }
                long from = 0, to = mBody.Length - 1;
                if (range != null)
                {
                    string[] parts = range.Substring("bytes=".Length).Split('-');
                    from = long.Parse(parts[0]);
                    to = parts[1].Length > 0 ? long.Parse(parts[1]) : to;
                    response.StatusCode = 206;
                }
                response.ContentLength64 = to - from + 1;
                response.OutputStream.Write(mBody, (int)from, (int)(to - from + 1));
                response.Close();
            }
        }

        [Fact]
        public void InterruptedDownload_ResumesWhereEachPartStopped()
        {
            string file = Path.Combine(mDir, "book.zip");
            string cfg = file + ".cfg";
            // an earlier run got the whole first quarter and 1000 bytes of the second
            var partial = new byte[mBody.Length];
            Array.Copy(mBody, partial, 50000 + 1000);
            File.WriteAllBytes(file, partial);
            File.WriteAllLines(cfg, new[] { "50000", "1000", "0", "0" });

            bool ok = new HttpHelper().HttpDownFile(new TransferFileModel { DownFileUrl = mUrl, FileFullName = file, ETag = "MINENABLE", totalCfgName = cfg });

            Assert.True(ok);
            Assert.Equal(mBody, File.ReadAllBytes(file));
            Assert.False(File.Exists(cfg));
            Assert.Equal(new[] { "bytes=100000-149999", "bytes=150000-199999", "bytes=51000-99999" }, mRanges.OrderBy(r => r, StringComparer.Ordinal));
        }

        [Fact]
        public void FreshDownload_GetsAllParts()
        {
            string file = Path.Combine(mDir, "new.zip");

            bool ok = new HttpHelper().HttpDownFile(new TransferFileModel { DownFileUrl = mUrl, FileFullName = file, ETag = "MINENABLE" });

            Assert.True(ok);
            Assert.Equal(mBody, File.ReadAllBytes(file));
            Assert.Equal(4, mRanges.Count);
            Assert.False(File.Exists(file + ".cfg"));
        }

        [Fact]
        public void TransferList_ReportsAllFinished_ForFileQueuedAfterStart()
        {
            string file = Path.Combine(mDir, "queued.zip");
            var finished = new ManualResetEventSlim();
            var list = new TransferListHelper(1);
            list.AllIsFinishedCallBack = () => finished.Set();
            Thread.Sleep(500); // the list is still empty while the helper starts

            list.StartTrans(new TransferFileModel { TransType = TransferType.Download, SrcFilePath = mUrl, DestDir = mDir, DownFileUrl = mUrl, FileFullName = file });

            Assert.True(finished.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(TransferState.Success, list.WaitTransList.Single().TransState);
            Assert.Equal(mBody, File.ReadAllBytes(file));
        }
    }
}
