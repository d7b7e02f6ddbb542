using System;
using System.IO;
using System.Text;
using lanvoto.core.Controller;
using lanvoto.core.Global;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Transfer;
using Xunit;

namespace TeacherSpace.Tests.Core
{
    /// <summary>The exit prompt's summary of unfinished transfers, the cache list on disk and the page count of a resource PDF.</summary>
    [Collection("LocalDB")]
    public class ExitRecordsTests : IDisposable
    {
        private readonly string mDir;

        public ExitRecordsTests()
        {
            mDir = Path.Combine(Path.GetTempPath(), "core-exit-" + Guid.NewGuid().ToString("N"));
            SQLiteHelper.DataDirectory = mDir;
            LantevanTransferManager.GetCachedList().Clear();
        }

        public void Dispose()
        {
            LantevanTransferManager.GetCachedList().Clear();
            SQLiteHelper.Close();
            if (Directory.Exists(mDir))
            {
                Directory.Delete(mDir, true);
            }
        }

        [Fact]
        public void IncompleteMessage_CountsUnfinishedFiles_AndCacheListIsSaved()
        {
            var list = LantevanTransferManager.GetCachedList();
            list.Add(new CachedTranFileModel { FileSavePath = "a", TransferState = TransferState.Completed });
            Assert.Equal("已下载完成", new TransTextBooksRecords().GetIncompleteMsg());

            list.Add(new CachedTranFileModel { FileSavePath = "b", TransferState = TransferState.Error });
            list.Add(new CachedTranFileModel { FileSavePath = "c", TransferState = TransferState.Waiting });
            Assert.Equal("还有2个资源未下载完成", new TransTextBooksRecords().GetIncompleteMsg());

            LantevanTransferManager.SaveCacheListToXml();
            string xml = File.ReadAllText(Path.Combine(mDir, "TransferCacheList.xml"));
            Assert.Contains("<FileSavePath>c</FileSavePath>", xml);
        }

        [Fact]
        public void PdfPageSize_CountsPageObjects_ZeroWhenMissing()
        {
            Directory.CreateDirectory(mDir);
            string pdf = Path.Combine(mDir, "r.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Count 2 >>\n2 0 obj << /Type /Page >>\n3 0 obj <</Type/Page/Parent 1 0 R>>\n", Encoding.ASCII);

            Assert.Equal(2, UserResDownloadHelper.GetChapterPdfPageSize(pdf));
            Assert.Equal(0, UserResDownloadHelper.GetChapterPdfPageSize(Path.Combine(mDir, "none.pdf")));
        }
    }
}
