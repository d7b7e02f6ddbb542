using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using SELMELIO.Utilities;
using Xunit;

namespace TeacherSpace.Tests
{
    /// <summary>Textbook packages are zipped folders; resources are unzipped into place.</summary>
    public class ZipTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "selmelio-zip-" + Guid.NewGuid().ToString("N"));

        public ZipTests()
        {
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void ZipDirectoryAndUnZipFileRoundTripWithProgress()
        {
            string src = Path.Combine(mDir, "src");
            Directory.CreateDirectory(Path.Combine(src, "pages"));
            File.WriteAllText(Path.Combine(src, "book.json"), "{}");
            File.WriteAllText(Path.Combine(src, "pages", "1.txt"), "page one");
            string zip = Path.Combine(mDir, "book.zip");
            var helper = new ZipHelper();
            var zipped = new List<int>();
            long unzippedBytes = 0;
            helper.ZipProgressEvent += (i, n) => zipped.Add(i);
            helper.UnZipProgressEvent += (done, total) => unzippedBytes = done;

            helper.ZipDirectory(src, zip);
            helper.UnZipFile(zip, Path.Combine(mDir, "out"));

            Assert.Equal(new[] { 1, 2 }, zipped);
            Assert.Equal("page one", File.ReadAllText(Path.Combine(mDir, "out", "pages", "1.txt")));
            Assert.Equal(10, unzippedBytes);
            Assert.Contains("pages\\1.txt", helper.GetZipFiles(zip));
        }

        [Fact]
        public void EntriesPointingOutsideTheTargetAreSkipped()
        {
            string zip = Path.Combine(mDir, "evil.zip");
            using (var z = new ZipOutputStream(File.Create(zip)))
            {
                z.PutNextEntry(new ZipEntry("../outside.txt"));
                z.Write(new byte[] { 65 }, 0, 1);
                z.PutNextEntry(new ZipEntry("inside.txt"));
                z.Write(new byte[] { 66 }, 0, 1);
            }

            new ZipHelper().UnZipFile(zip, Path.Combine(mDir, "t"));

            Assert.False(File.Exists(Path.Combine(mDir, "outside.txt")));
            Assert.True(File.Exists(Path.Combine(mDir, "t", "inside.txt")));
        }

        [Fact]
        public void DotZipHelperRenamesEntriesByPattern()
        {
            string src = Path.Combine(mDir, "h5");
            Directory.CreateDirectory(Path.Combine(src, "old"));
            File.WriteAllText(Path.Combine(src, "old", "index.html"), "<html/>");
            string zip = Path.Combine(mDir, "h5.zip");
            new ZipHelper().ZipDirectory(src, zip);

            using (var fs = File.OpenRead(zip))
            {
                DotZipHelper.Decompression(fs, Path.Combine(mDir, "res"), "^[\\\\/]?old[\\\\/]{1}", "new/");
            }

            Assert.True(File.Exists(Path.Combine(mDir, "res", "new", "index.html")));
        }
    }
}
